/*
 * Static room object that reads the tile's "tag" variable as its ID and copies it onto the
 * IMainGate component during setup.
 */
using Core;
using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects
{
	internal class MainGate : StaticRoomObject
	{
		internal MainGate(PrefabListItem prefab, FileTile fileTile) : base(prefab, fileTile.Position)
		{
			this.ID = fileTile.Variables["tag"].IntValue;
		}

		/// <summary>
		/// The setter is internal, so whatever ID is held when SetCustomData runs is the one the
		/// component receives.
		/// </summary>
		public int ID { get; internal set; }

		protected override void SetCustomData()
		{
			base.SetCustomData();
			((IMainGate)this.Component).ID = this.ID;
		}
	}
}
