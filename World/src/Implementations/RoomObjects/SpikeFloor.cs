/*
 * Static room object with no extra data; it only reports its tile type as SpikeFloor.
 */
namespace World.Implementations.RoomObjects
{
	using Construction;
	using Settings;

	internal class SpikeFloor : StaticRoomObject
	{
		public SpikeFloor(PrefabListItem prefab, FileTile fileTile)
			: base(prefab, fileTile.Position)
		{}
		
		internal override TileType TileType { get { return TileType.SpikeFloor; } }
	}
}
