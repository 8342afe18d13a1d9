/*
 * Room object that parses the tile's "image" variable as an integer on construction and later
 * assigns it as the ID of its IDecoration component.
 */
using World.Settings;
using World.Construction;
using World.Interfaces;

namespace World.Implementations.RoomObjects {
	class Decoration : StaticRoomObject {
		internal Decoration( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			id = fileTile.Variables["image"].IntValue;
		}
		
		private int id;
		
		protected override void SetCustomData() {
			base.SetCustomData();
			IDecoration decoration = (IDecoration)Component;
			decoration.ID = id;
		}
	}
}
