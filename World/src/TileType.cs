namespace World
{
	/// <summary>
	/// The terrain of one tile, as the room stores it.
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
		Teleporter
	}
}
