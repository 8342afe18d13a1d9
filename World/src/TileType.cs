namespace World
{
	/// <summary>
	/// The terrain of one tile, as the room stores it. The names after Teleporter are other
	/// spellings of the members above them; they come last so that ToString keeps the first name.
	/// </summary>
	public enum TileType
	{
		None,
		Wall,
		WallCornerRightUp,
		WallCornerUpLeft,
		WallCornerLeftDown,
		WallCornerDownRight,
		Sand,
		SpikeFloor,
		FireBasin,
		Stair,
		Track,
		Teleporter,

		TopRight = WallCornerRightUp,
		TopLeft = WallCornerUpLeft,
		BottomLeft = WallCornerLeftDown,
		BottomRight = WallCornerDownRight,
		Spikes = SpikeFloor,
		WoodEdge = Track
	}
}
