/*
 * Static room object for trigger tiles: it takes the tile's "tag" variable as its ID and passes
 * its Trigger to the spawned component during setup.
 */
using System;

using Core;
using static Core.Constants;

using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects
{
	class BaseTrigger : StaticRoomObject
	{
		internal BaseTrigger(PrefabListItem prefab, FileTile fileTile) : base (prefab, fileTile.Position)
		{
			this.ID = fileTile.Variables["tag"].IntValue;

			// A fire basin tagged with the generic always-locked value is remapped to the
			// fire-basin-specific always-locked ID.
			if (fileTile.Type == ObjectType.TriggerFireBasin
					&& this.ID == Triggers.AlwaysLocked)
			{
				this.ID = Triggers.FireBasinAlwaysLocked;
			}
		}

		internal int ID { get; private set; }
		internal Trigger Trigger { get; set; }

		protected override void SetCustomData()
		{
			base.SetCustomData();

			ITriggerObject comp = (ITriggerObject)this.Component;
			comp.Trigger = this.Trigger;
		}
	}
}
