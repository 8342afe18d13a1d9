using Core;

namespace World.Interfaces
{
	/// <summary>
	/// The strip along one room side that scrolls the player into the linked room.
	/// </summary>
	public interface IEdgeScroll : IRoomObject
	{
		ITransportationObject Me { get; set; }
		ITransportationObject LinkedObject { get; set; }
		Direction Direction { get; set; }
		int RoomWidth { get; set; }
		int RoomHeight { get; set; }
	}
}
