/*
 * Room object that reads the tile's integer "type" value as a version and passes it to the ITree
 * component when custom data is set.
 */
using World.Construction;
using World.Settings;
using World.Interfaces;
	
namespace World.Implementations.RoomObjects
{
	internal class Tree : StaticRoomObject
	{
		private int version;
		
		internal Tree(PrefabListItem prefab, FileTile fileTile)
			: base(prefab, fileTile.Position)
		{
			this.version = fileTile.Variables["type"].IntValue;
		}
		
		protected override void SetCustomData()
		{
			base.SetCustomData();
			ITree treeComponent = (ITree)Component;
			treeComponent.Version = this.version;
		}
	}
}
