/*
 * Room object for a wall tile. The tile's integer "image" value is kept as the sprite index for
 * the IWall component and also decides the tile type that shadows and room lookups see.
 */
using World.Construction;
using World.Settings;
using World.Interfaces;

namespace World.Implementations.RoomObjects
{
	internal class Wall : StaticRoomObject
	{
		private int spriteIndex;
		private TileType tileType;
		
		public Wall(PrefabListItem prefab, FileTile fileTile) : base(prefab, fileTile.Position)
		{
			this.spriteIndex = fileTile.Variables["image"].IntValue;
			this.tileType = TileType.Wall;
			// Indices 5 to 8 map to the four corner types in order; any other index, such as 3,
			// stays plain Wall.
			switch (this.spriteIndex)
			{
				case 5:	this.tileType = TileType.WallCornerRightUp; break;
				case 6:	this.tileType = TileType.WallCornerUpLeft; break;
				case 7:	this.tileType = TileType.WallCornerLeftDown; break;
				case 8:	this.tileType = TileType.WallCornerDownRight; break;
			}
		}

		internal override TileType TileType { get { return this.tileType; } }

		protected override void SetCustomData()
		{
			base.SetCustomData();
			IWall wallComponent = (IWall)Component;
			wallComponent.SpriteIndex = this.spriteIndex;
		}
	}
}
