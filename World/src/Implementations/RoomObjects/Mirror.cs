/*
 * Static room object whose orientation comes from the "direction" variable. A value of 0 makes
 * IsSlash true and any other value makes it false, and the flag is passed to the IMirror component
 * during setup.
 */
using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects
{
	class Mirror : StaticRoomObject
	{
		private bool isSlash;

		internal Mirror(PrefabListItem prefab, FileTile fileTile)
			: base(prefab, fileTile.Position)
		{
			this.isSlash = (fileTile.Variables["direction"].IntValue == 0);
		}

		protected override void SetCustomData()
		{
			base.SetCustomData();

			IMirror comp = (IMirror)this.Component;
			comp.IsSlash = this.isSlash;
		}
	}
}
