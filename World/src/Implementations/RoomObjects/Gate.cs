/*
 * Gate that reads its trigger ID from the "tag" variable. On configuration, its component gets the
 * assigned TriggerGroup and a door type chosen from that ID.
 */
using UnityEngine;
using Core;

using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects {
	class Gate : StaticRoomObject {
		internal Gate( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			TriggerID = fileTile.Variables["tag"].IntValue;
		}
		
		internal int TriggerID {get;private set;}
		internal ITriggerGroup TriggerGroup {get;set;}
		
		protected override void SetCustomData() {
			base.SetCustomData();
			IGate gate = (IGate)Component;
			gate.TriggerGroup = TriggerGroup;

			// A tag of 0 gives TriggerLocked, and any other tag, such as 5, gives MonsterLocked.
			gate.DoorType = TriggerID == 0 ?
				DoorType.TriggerLocked :
				DoorType.MonsterLocked;
		}
	}
}
