/*
 * Door read from a level file tile in one of two forms. A zone door takes its destination room,
 * floor, zone and tags from the file. An ordinary door's "trigger" variable picks a DoorType and
 * trigger ID. SetCustomData hands these settings to the door component, which then backs the
 * player position properties.
 */
using World.Settings;
using World.Construction;
using World.Interfaces;
using UnityEngine;
using Core;
using System;

namespace World.Implementations.RoomObjects {
	class Door : StaticRoomObject, ITransportationObject {
		public Door( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			var variables = fileTile.Variables;

			if (prefab.Type == ObjectType.ZoneDoor) {
				DoorType = DoorType.Zone;
				// File values are one-based, so roomx 3, roomy 1 and floordest 2 become room (2,0)
				// on floor 1.
				TargetRoom = new Point( variables["roomx"].IntValue - 1, variables["roomy"].IntValue - 1 );
				TargetFloor = variables["floordest"].IntValue - 1;
				// Upper-cased with the invariant culture, so "forest" and "Forest" give the same
				// value.
				TargetZone = variables["zone"].StringValue.ToUpperInvariant();
				DoorID = variables["tag"].IntValue;
				TargetDoorID = variables["tagdest"].IntValue;
				Direction = (Direction)variables["direction"].IntValue;
				TriggerID = Constants.Triggers.AlwaysOpen;
				TransportationType = TransportationObjectType.ZoneDoor;
			}
			else {

				DoorType = (DoorType)variables["trigger"].IntValue;
					
				switch (DoorType) {
					case DoorType.MonsterLocked:
						TriggerID = Constants.Triggers.MonsterDoor;
						break;
					case DoorType.Open:
						TriggerID = Constants.Triggers.AlwaysOpen;
						break;
					case DoorType.TriggerLocked:
						TriggerID = variables["tag"].IntValue;
						break;
					case DoorType.Bombable:
						TriggerID = Constants.Triggers.BombableDoor;
						break;
					// Any trigger value outside the four handled door types throws EnumException
					// while the floor is built.
					default:
						throw new EnumException( DoorType );
				}
				
				// A TriggerID of 9998, whether from a constant or from a tag, becomes 9999 with
				// IsAutoSolid set, so it also counts as solid below.
				if (TriggerID == 9998) {
					IsAutoSolid = true;
					TriggerID = 9999;
				}
				
				// Only the final IDs 9999 and 9997 mark the door solid; zone doors skip this and
				// stay non-solid.
				IsSolid = TriggerID == 9999 || TriggerID == 9997;

				Direction = (Direction)variables["facing"].IntValue;
				
				TransportationType = TransportationObjectType.Door;
			}
		}

		#region ITransportationObject

		private IDoor doorComponent;

		public IRoomID RoomID {get;internal set;}

		public TransportationObjectType TransportationType {get;private set;}

		IDoor ITransportationObject.Door {
			get {
				return doorComponent;
			}
		}

		/// <summary>
		/// A door is never a stair, spawn or edge scroll; these members and SetEdgeScrollPosition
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

		public ITransportationObject Target {get;internal set;}

		/// <summary>
		/// These read the component, so this and PlayerPosition work only after SetCustomData and
		/// before CustomDestroy clears it.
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


		#endregion

		internal Direction Direction {get;private set;}

		internal DoorType DoorType {get;private set;}

		internal Point TargetRoom {get;private set;}
		internal int TargetFloor {get;private set;}
		internal string TargetZone {get;private set;}
		internal int DoorID {get;private set;}
		internal int TargetDoorID {get;private set;}
		
		internal bool IsSolid {get;private set;}
		/// <summary>
		/// Indicates whether the door automatically becomes solid.
		/// </summary>
		internal bool IsAutoSolid {get;private set;}

		internal int TriggerID {get;private set;}
		internal ITriggerGroup TriggerGroup {get;set;}

		public bool SameFloor( ITransportationObject other ) {
			return World.IsSameFloor( RoomID, other.RoomID );
		}

		public bool SameZone( ITransportationObject other ) {
			return World.IsSameZone( RoomID, other.RoomID );
		}

		public void SetEdgeScrollPosition( Vector2 transitionStartPosition, Vector2 playerPosition ) {
			throw new System.InvalidOperationException();
		}

		/// <summary>
		/// Target and TriggerGroup are read here, so they must be assigned before this runs for the
		/// component to receive them.
		/// </summary>
		protected override void SetCustomData() {
			base.SetCustomData();
			
			doorComponent = (IDoor)Component;
			doorComponent.Me = this;
			doorComponent.LinkedDoor = Target;
			doorComponent.DoorType = DoorType;
			doorComponent.Direction = Direction;
			doorComponent.TriggerGroup = TriggerGroup;
			doorComponent.TargetZone = TargetZone;
			doorComponent.IsSolid = IsSolid;
			doorComponent.IsAutoSolid = IsAutoSolid;
		}
		
		
		protected override void CustomDestroy() {		
			base.CustomDestroy();
			doorComponent = null;
		}
	}
}
