/*
 * Event object that reads a trigger ID from "tag" and a command string from "stringtag". On
 * configuration, it passes the assigned TriggerGroup and the command to its ITriggeredEvent
 * component.
 */
using UnityEngine;
using Core;

using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects {
	class TriggeredEvent : StaticRoomObject {
		internal TriggeredEvent( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			TriggerID = fileTile.Variables["tag"].IntValue;
			command = fileTile.Variables["stringtag"].StringValue;
		}
		
		internal int TriggerID {get;private set;}
		/// <summary>
		/// Assigned from outside after construction; it must be set before SetCustomData runs for
		/// the component to get it.
		/// </summary>
		internal ITriggerGroup TriggerGroup {get;set;}
		
		private string command;
		
		protected override void SetCustomData() {
			base.SetCustomData();
			ITriggeredEvent triggeredEvent = (ITriggeredEvent)Component;
			triggeredEvent.TriggerGroup = TriggerGroup;
			triggeredEvent.Command = command;
		}
	}
}
