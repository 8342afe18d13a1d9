/*
 * Old man object that reads "insane", where only the value 1 counts as true, and a "message" ID
 * from its tile, then passes both to its IOldMan component.
 */
using UnityEngine;

using World.Settings;
using World.Construction;
using World.Interfaces;


namespace World.Implementations.RoomObjects {
	class OldMan : StaticRoomObject {
		internal OldMan( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			insane = fileTile.Variables["insane"].IntValue == 1;
			messageID = fileTile.Variables["message"].StringValue;
		}
		
		private bool insane;
		private string messageID;
		
		protected override void SetCustomData() {
			base.SetCustomData();
			IOldMan oldMan = (IOldMan)Component;
			oldMan.Insane = insane;
			oldMan.MessageID = messageID;
		}
	}
}
