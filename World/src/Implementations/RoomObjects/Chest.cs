/*
 * Room object for a chest: reads the tile's integer "prize" value and hands it to the IChest
 * component as Contents when custom data is set.
 */
using World.Construction;
using World.Settings;
using World.Interfaces;
	
namespace World.Implementations.RoomObjects
{
	internal class Chest : StaticRoomObject
	{
		private int contents;
		
		internal Chest(PrefabListItem prefab, FileTile fileTile)
			: base(prefab, fileTile.Position)
		{
			this.contents = fileTile.Variables["prize"].IntValue;
		}
		
		protected override void SetCustomData()
		{
			base.SetCustomData();
			IChest chestComponent = (IChest)Component;
			chestComponent.Contents = this.contents;
		}
	}
}
