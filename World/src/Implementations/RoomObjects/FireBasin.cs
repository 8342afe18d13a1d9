/*
 * Trigger tile that differs from the base trigger only by reporting TileType.FireBasin for its
 * position.
 */
using Core;
using World.Construction;
using World.Settings;

namespace World.Implementations.RoomObjects
{
	class FireBasin : BaseTrigger
	{
		public FireBasin(PrefabListItem prefab, FileTile fileTile) : base (prefab, fileTile)
		{
			
		}

		internal override TileType TileType { get { return TileType.FireBasin; } }
	}
}
