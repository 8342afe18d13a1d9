/*
 * Reads the "message" variable as text on construction and passes it as MessageID to the object's
 * IRemarkable component when custom data is set.
 */
using UnityEngine;

using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects {
	class Remarkable : StaticRoomObject {
		internal Remarkable( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			messageID = fileTile.Variables["message"].StringValue;
		}

		private string messageID;

		protected override void SetCustomData() {
			base.SetCustomData();
			IRemarkable remarkable = (IRemarkable)Component;
			remarkable.MessageID = messageID;
		}
	}
}
