/*
 * Wrapper that forwards each member it implements from ITransportationObject to Actual. Setting
 * Actual swaps the object behind it, while code holding the wrapper keeps the same reference.
 * IsReallyReload is the wrapper's own flag and is not forwarded.
 */
using UnityEngine;
using World.Interfaces;

namespace World.Implementations
{
	public class TransportationObjectHolder : ITransportationObject
	{
		/// <summary>
		/// While Actual is null, every forwarded member throws NullReferenceException.
		/// </summary>
		public ITransportationObject Actual { get; set; }

		public TransportationObjectHolder(ITransportationObject transportationObject)
		{
			Actual = transportationObject;
		}

		public IRoomID					RoomID { get { return Actual.RoomID; } }
		public TransportationObjectType	TransportationType { get { return Actual.TransportationType; } }
		public IDoor					Door { get { return Actual.Door; } }
		public IStair					Stair { get { return Actual.Stair; } }
		public IPlayerSpawn				PlayerSpawn { get { return Actual.PlayerSpawn; } }
		public IEdgeScroll				EdgeScroll { get { return Actual.EdgeScroll; } }
		public ITransportationObject	Target { get { return Actual.Target; } }
		public Vector2					PlayerTransitionPosition { get { return Actual.PlayerTransitionPosition; } }
		public Vector2					PlayerPosition { get { return Actual.PlayerPosition; } }
		public bool						IsReallyReload { get; set; }

		public bool SameFloor(ITransportationObject other) { return Actual.SameFloor(other); }
		public bool SameZone(ITransportationObject other) { return Actual.SameZone(other); }
		public void SetEdgeScrollPosition(Vector2 transitionStartPosition, Vector2 playerPosition) { Actual.SetEdgeScrollPosition(transitionStartPosition, playerPosition); }
	}
}
