/*
 * Room object for a stair that also acts as a transportation object. RoomID, Target and GoingUp
 * are set from outside before SetCustomData. SetCustomData copies them, with a back-reference,
 * onto the IStair component. The player positions are read through that component, so they work
 * only between SetCustomData and CustomDestroy. A stair answers only through its Stair view: Door,
 * PlayerSpawn, EdgeScroll and SetEdgeScrollPosition throw InvalidOperationException.
 */
namespace World.Implementations.RoomObjects
{
	using System;
	using Core;
	using Construction;
	using Settings;
	using Interfaces;
	using Vector2 = UnityEngine.Vector2;

	internal class Stair : StaticRoomObject, ITransportationObject
	{
		private IStair stairComponent;
		
		internal Stair(PrefabListItem prefab, FileTile fileTile)
			: base(prefab, fileTile.Position)
		{}
		
		public IRoomID					RoomID { get; internal set; }
		public TransportationObjectType	TransportationType { get { return TransportationObjectType.Stair; } }
		/// <summary>Get the Door instance.</summary>
		public IDoor					Door { get { throw new System.InvalidOperationException(); } }
		/// <summary>Get the Stair instance.</summary>
		IStair							ITransportationObject.Stair { get { return this.stairComponent; } }
		public IPlayerSpawn				PlayerSpawn { get { throw new System.InvalidOperationException(); } }
		public IEdgeScroll				EdgeScroll { get { throw new System.InvalidOperationException(); } }
		/// <summary>Get what transportation object this is linked to. Can be null.</summary>
		public ITransportationObject	Target { get; internal set; }
		public Vector2					PlayerTransitionPosition { get { return this.stairComponent.PlayerTransitionPosition; } }
		public Vector2					PlayerPosition { get { return this.stairComponent.PlayerPosition; } }
		internal bool					GoingUp { get; set; }

		/// <summary>
		/// Both comparisons pass this stair's RoomID and the other object's RoomID to the World
		/// helpers.
		/// </summary>
		public bool						SameFloor(ITransportationObject other) { return World.IsSameFloor(this.RoomID, other.RoomID); }
		public bool						SameZone(ITransportationObject other) { return World.IsSameZone(this.RoomID, other.RoomID); }
		
		protected override void SetCustomData()
		{
			base.SetCustomData();
			this.stairComponent = (IStair)Component;
			stairComponent.Me = this;
			// Target may still be null here, which leaves the component with no linked stair.
			stairComponent.LinkedStair = this.Target;
			this.stairComponent.GoingUp = GoingUp;
		}

		protected override void CustomDestroy()
		{
			// The component reference is cleared before the base teardown runs.
			this.stairComponent = null;
			base.CustomDestroy();
		}
		
		// EdgeScroll uses this
		public void SetEdgeScrollPosition(Vector2 transitionStartPosition, Vector2 playerPosition)
		{
			throw new System.InvalidOperationException();
		}
	}
}
