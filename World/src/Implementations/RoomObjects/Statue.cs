/*
 * Static room object that reads the tile's "image" variable and assigns it to the IStatue
 * component's Image after the base setup runs.
 */
using Core;
using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects
{
	internal class Statue : StaticRoomObject
	{
		private int image;

		internal Statue(PrefabListItem prefab, FileTile fileTile) : base(prefab, fileTile.Position)
		{
			this.image = fileTile.Variables["image"].IntValue;
		}

		protected override void SetCustomData()
		{
			base.SetCustomData();

			((IStatue)this.Component).Image = this.image;
		}
	}
}
