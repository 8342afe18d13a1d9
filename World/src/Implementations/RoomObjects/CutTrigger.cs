/*
 * Room object that reads the tile's "tag" value as a cutscene ID and gives it to the ICutTrigger
 * component; a tile without "tag" throws KeyNotFoundException.
 */
using World.Construction;
using World.Settings;
using World.Interfaces;
	
namespace World.Implementations.RoomObjects
{
	internal class CutTrigger : StaticRoomObject
	{
		private string cutsceneID;
		
		internal CutTrigger(PrefabListItem prefab, FileTile fileTile)
			: base(prefab, fileTile.Position)
		{
			this.cutsceneID = fileTile.Variables["tag"].StringValue;
		}
		
		protected override void SetCustomData()
		{
			base.SetCustomData();
			ICutTrigger cutTriggerComponent = (ICutTrigger)Component;
			cutTriggerComponent.CutsceneID = this.cutsceneID;
		}
	}
}
