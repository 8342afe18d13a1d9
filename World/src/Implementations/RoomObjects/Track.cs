/*
 * Track object that reports the Track tile type and passes the integer "image" variable to its
 * ITrack component as Version; a non-integer value throws at construction.
 */
using World.Construction;
using World.Settings;
using World.Interfaces;

namespace World.Implementations.RoomObjects {
	class Track : StaticRoomObject {
		internal Track( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			version = fileTile.Variables["image"].IntValue;
		}
		
		private int version;

		internal override TileType TileType {
			get {
				return global::World.TileType.Track;
			}
		}

		protected override void SetCustomData() {
			base.SetCustomData();
			ITrack track = (ITrack)Component;
			track.Version = version;
		}
	}
}
