using Core;

namespace World.Interfaces
{
	/// <summary>
	/// The whole world: the active zone, floor and room, and the room changes between them.
	/// </summary>
	public interface IWorld
	{
		IZone ActiveZone { get; }
		IFloor ActiveFloor { get; }
		IRoom ActiveRoom { get; }
		IRoomID ActiveRoomID { get; }
		int ActiveTilesetIndex { get; }
		IItansShoppe ItansShoppe { get; set; }
		bool TransitionActive { get; }
		/// <summary>
		/// The seconds a room may spend loading per frame.
		/// </summary>
		float TimeForLoadingPerFrame { get; }

		void AddObject(IWorldObject obj);
		void ChangeRoom(ITransportationObject triggeredObject);
		void RestartRoom(bool ignoreEffects = false);
		TileType GetTileTypeAt(Point tilePosition);
		/// <summary>
		/// Ticks the world's room changes; call once a frame.
		/// </summary>
		void Tick();
	}
}
