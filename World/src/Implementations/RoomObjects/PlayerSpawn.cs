/*
 * Room object marking where the player starts, exposed through the transportation interface so it
 * can be handled like other transport points. It has no target. Asking it for a door, stair or
 * edge scroll, or to set an edge-scroll position, throws InvalidOperationException. Its
 * IPlayerSpawn component is cached in SetCustomData and cleared in CustomDestroy, so the explicit
 * PlayerSpawn property is null before setup and after destruction.
 */
using System;

using Core;
using Core.Utility;

using UnityEngine;

using World.Construction;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects
{
	class PlayerSpawn : StaticRoomObject, ITransportationObject
	{
		private IPlayerSpawn spawnComponent;

		public PlayerSpawn(PrefabListItem prefab, FileTile fileTile) : base(prefab, fileTile.Position)
		{
			
		}

		public IRoomID RoomID { get; internal set; }
		public TransportationObjectType TransportationType { get { return TransportationObjectType.PlayerSpawn; } }
		public IDoor Door { get { throw new InvalidOperationException(); } }
		public IStair Stair { get { throw new InvalidOperationException(); } }
		IPlayerSpawn ITransportationObject.PlayerSpawn { get { return this.spawnComponent; } }
		public IEdgeScroll EdgeScroll { get { throw new InvalidOperationException(); } }
		public ITransportationObject Target { get { return null; } }
		public Vector2 PlayerTransitionPosition { get { return this.PlayerPosition; } }
		public Vector2 PlayerPosition
		{
			get
			{
				// Centers on the tile by adding half a unit on each axis; a tile at world position
				// (3, 7) gives (3.5, 7.5).
				return this.TilePosition.ToWorldPosition() + new Vector2(0.5f, 0.5f);
			}
		}

		/// <summary>
		/// The floor and zone checks both compare RoomIDs, so they depend on RoomID having been
		/// assigned first.
		/// </summary>
		public bool SameFloor(ITransportationObject other)
		{
			return World.IsSameFloor(this.RoomID, other.RoomID);
		}

		public bool SameZone(ITransportationObject other)
		{
			return World.IsSameZone(this.RoomID, other.RoomID);
		}

		public void SetEdgeScrollPosition(Vector2 transitionStartPosition, Vector2 playerPosition)
		{
			throw new InvalidOperationException();
		}

		protected override void SetCustomData()
		{
			base.SetCustomData();
			this.spawnComponent = (IPlayerSpawn)this.Component;
		}

		protected override void CustomDestroy()
		{
			base.CustomDestroy();
			this.spawnComponent = null;
		}
	}
}
