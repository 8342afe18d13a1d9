using UnityEngine;

namespace World.Interfaces
{
	/// <summary>
	/// Anything the player enters or leaves a room through. Only the member of its own kind (Door,
	/// Stair, PlayerSpawn or EdgeScroll) gives a component; the others throw.
	/// </summary>
	public interface ITransportationObject
	{
		IRoomID RoomID { get; }
		TransportationObjectType TransportationType { get; }
		IDoor Door { get; }
		IStair Stair { get; }
		IPlayerSpawn PlayerSpawn { get; }
		IEdgeScroll EdgeScroll { get; }
		/// <summary>
		/// The object the player comes out of; null when there is none.
		/// </summary>
		ITransportationObject Target { get; }
		Vector2 PlayerTransitionPosition { get; }
		Vector2 PlayerPosition { get; }

		bool SameFloor(ITransportationObject other);
		bool SameZone(ITransportationObject other);
		void SetEdgeScrollPosition(Vector2 transitionStartPosition, Vector2 playerPosition);
	}
}
