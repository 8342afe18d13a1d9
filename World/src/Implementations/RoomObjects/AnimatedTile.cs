/*
 * Room object that reads the animation name from the tile's "animation" variable and assigns it to
 * its Component, which must implement IAnimatedTile or the cast throws.
 */
using World.Settings;
using World.Construction;
using World.Interfaces;

namespace World.Implementations.RoomObjects {
	class AnimatedTile : StaticRoomObject {

		internal AnimatedTile( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			animation = fileTile.Variables["animation"].StringValue;
		}

		private string animation;

		protected override void SetCustomData() {
			base.SetCustomData();
			IAnimatedTile animatedTile = (IAnimatedTile)Component;
			animatedTile.Animation = animation;
		}

	}
}
