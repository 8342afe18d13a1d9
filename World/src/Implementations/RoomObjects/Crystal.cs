/*
 * Trigger tile that also reads a "timer" variable and divides it by 1000, so 2500 becomes 2.5.
 * That value is set as the component's ActiveTime after the base trigger setup.
 */
using Core;

using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects
{
	class Crystal : BaseTrigger
	{
		private float activeTime;

		internal Crystal(PrefabListItem prefab, FileTile fileTile) : base (prefab, fileTile)
		{
			this.activeTime = fileTile.Variables["timer"].IntValue / 1000f;
		}

		protected override void SetCustomData()
		{
			base.SetCustomData();

			ICrystal comp = (ICrystal)this.Component;
			comp.ActiveTime = this.activeTime;
		}
	}
}
