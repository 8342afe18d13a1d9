/*
 * Room object with no file variables of its own that reports its tile type as Sand.
 */
using World.Settings;
using World.Construction;
using World.Interfaces;

namespace World.Implementations.RoomObjects {
	class Sand : StaticRoomObject {
		public Sand( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
		}
		
		internal override TileType TileType {
			get {
				return global::World.TileType.Sand;
			}
		}
	}
}
