/*
 * Warp point that reads a numeric destination from its tile and drives a door component set up as
 * a warp. That setup fixes DoorType.Warp and Direction.Right, leaves no trigger group or zone, and
 * takes WarpID from the destination.
 */
using World.Settings;
using World.Construction;
using World.Interfaces;
using UnityEngine;
using Core;

namespace World.Implementations.RoomObjects {
	class Warp : StaticRoomObject, ITransportationObject {
		public Warp( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			var variables = fileTile.Variables;
			WarpDestination = variables["destination"].IntValue;
			TransportationType = TransportationObjectType.Warp;
		}

		private IDoor doorComponent;

		#region ITransportationObject


		public IRoomID RoomID {get;internal set;}

		public TransportationObjectType TransportationType {get;private set;}

		/// <summary>
		/// A warp is never a stair, spawn or edge scroll; these members and SetEdgeScrollPosition
		/// always throw InvalidOperationException.
		/// </summary>
		public IStair Stair {
			get {
				throw new System.InvalidOperationException();
			}
		}

		public IPlayerSpawn PlayerSpawn {
			get {
				throw new System.InvalidOperationException();
			}
		}

		public IEdgeScroll EdgeScroll {
			get {
				throw new System.InvalidOperationException();
			}
		}

		/// <summary>
		/// These read doorComponent, which is null until SetCustomData assigns it and again after
		/// CustomDestroy, so position reads only work in between.
		/// </summary>
		public Vector2 PlayerTransitionPosition {
			get {
				return doorComponent.PlayerTransitionPosition;
			}
		}

		public Vector2 PlayerPosition {
			get {
				return doorComponent.PlayerPosition;
			}
		}

		public IDoor Door {
			get {
				return doorComponent;
			}
		}

		public ITransportationObject Target {get;internal set;}

		public int WarpDestination {get;private set;}

		public bool SameFloor( ITransportationObject other ) {
			return World.IsSameFloor( RoomID, other.RoomID );
		}

		public bool SameZone( ITransportationObject other ) {
			return World.IsSameZone( RoomID, other.RoomID );
		}

		public void SetEdgeScrollPosition( Vector2 transitionStartPosition, Vector2 playerPosition ) {
			throw new System.InvalidOperationException();
		}

		#endregion

		/// <summary>
		/// Target is read here, so it must already be set for LinkedDoor to be filled; solidity
		/// flags are left untouched.
		/// </summary>
		protected override void SetCustomData() {
			base.SetCustomData();
			
			doorComponent = (IDoor)Component;
			doorComponent.Me = this;
			doorComponent.LinkedDoor = Target;
			doorComponent.DoorType = DoorType.Warp;
			doorComponent.Direction = Direction.Right;
			doorComponent.TriggerGroup = null;
			doorComponent.TargetZone = null;
			doorComponent.WarpID = WarpDestination;
		}
		
		protected override void CustomDestroy() {		
			base.CustomDestroy();
			doorComponent = null;
		}
	}
}
