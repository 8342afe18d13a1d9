/*
 * Room object marking where a teleport lands, offered as a transportation object through a door
 * component. SetCustomData takes the IDoor component and sets it up as a TeleportDestination door
 * facing Up, with no trigger group and target zone "NULL". PlayerPosition and
 * PlayerTransitionPosition read from that component, so SetCustomData must have run first. Target
 * is always null, and Stair, PlayerSpawn, EdgeScroll and SetEdgeScrollPosition throw
 * InvalidOperationException.
 */
namespace World.Implementations.RoomObjects
{
	using Core;
	using Construction;
	using Settings;
	using Interfaces;
	
	using Object = UnityEngine.Object;
	using Vector2 = UnityEngine.Vector2;

	internal class TeleportDestination : StaticRoomObject, ITransportationObject
	{
		private IDoor doorComponent;

		public TeleportDestination(PrefabListItem prefab, FileTile fileTile) : base(prefab, fileTile.Position)
		{
			// The type is fixed here; its setter is private, so it never changes afterwards.
			TransportationType = TransportationObjectType.TeleportDestination;
		}

		public IRoomID RoomID { get; internal set; }
		public TransportationObjectType TransportationType { get; private set; }

		/// <summary>Doors (and other objects) specifying which component can be used to do what.</summary>
		public IDoor					Door { get { return this.doorComponent; } }
		public IStair					Stair
		{
			get { throw new System.InvalidOperationException(); }
		}
		public IPlayerSpawn				PlayerSpawn
		{
			get { throw new System.InvalidOperationException(); }
		}
		public IEdgeScroll				EdgeScroll
		{
			get { throw new System.InvalidOperationException(); }
		}
		
		public Vector2					PlayerTransitionPosition { get { return this.doorComponent.PlayerTransitionPosition; } }
		public Vector2					PlayerPosition { get { return this.doorComponent.PlayerPosition; } }
		
		/// <summary>
		/// Always null: this object links to nothing of its own.
		/// </summary>
		public ITransportationObject	Target { get { return null; } }
		
		public bool						SameFloor(ITransportationObject other) { return World.IsSameFloor(this.RoomID, other.RoomID); }
		public bool						SameZone(ITransportationObject other) { return World.IsSameZone(this.RoomID, other.RoomID); }

		// TeleportDestinations don't have any targets to set and don't use this function
		public void SetEdgeScrollPosition(Vector2 transitionStartPosition, Vector2 playerPosition)
		{
			throw new System.InvalidOperationException();
		}

		protected override void SetCustomData()
		{
			base.SetCustomData();
			this.doorComponent = (IDoor)Component;
			this.doorComponent.Me = this;
			this.doorComponent.DoorType = DoorType.TeleportDestination;
			this.doorComponent.Direction = Direction.Up;
			this.doorComponent.TriggerGroup = null;
			this.doorComponent.TargetZone = "NULL";
		}

		protected override void CustomDestroy()
		{
			base.CustomDestroy();
			// Unlike Stair, the base teardown runs while doorComponent is still set, and the
			// reference is cleared afterwards.
			this.doorComponent = null;
		}
	}
}
