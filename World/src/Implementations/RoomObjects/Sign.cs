/*
 * Room object that reads the tile's "message" value as a message ID and passes it to the ISign
 * component after the base custom data is set.
 */
using World.Construction;
using World.Settings;
using World.Interfaces;
	
namespace World.Implementations.RoomObjects
{
	internal class Sign : StaticRoomObject
	{
		private string messageID;
		
		internal Sign(PrefabListItem prefab, FileTile fileTile)
			: base(prefab, fileTile.Position)
		{
			this.messageID = fileTile.Variables["message"].StringValue;
		}
		
		protected override void SetCustomData()
		{
			base.SetCustomData();
			ISign signComponent = (ISign)Component;
			signComponent.MessageID = this.messageID;
		}
	}
}
