/*
 * Room object that moves the player across a room edge to a linked transport target. It extends
 * StaticRoomObject, and when the base creates the scene component it hands that component this
 * object, the target, direction and room size. Width, Height and Target must be set before the
 * first CreateObject, since they reach the component only then.
 */
using Core;
using System;
using UnityEngine;
using World.Interfaces;
using World.Settings;

namespace World.Implementations.RoomObjects {
    internal class EdgeScroll : StaticRoomObject, ITransportationObject {

        IEdgeScroll edgeComponent;

        public EdgeScroll(PrefabListItem prefab, Point point, Direction direction) : base(prefab, point) {
            Direction = direction;
        }

        public IRoomID RoomID { get; internal set; }
        public TransportationObjectType TransportationType {
            get { return TransportationObjectType.EdgeScroll; }
        }
        /// <summary>
        /// Door, Stair and PlayerSpawn throw; callers should check TransportationType first, which
        /// is always EdgeScroll here.
        /// </summary>
        public IDoor Door {
            get { throw new InvalidOperationException(); }
        }

        public IStair Stair {
            get { throw new InvalidOperationException(); }
        }

        public IPlayerSpawn PlayerSpawn {
            get { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Null until the component is created and again after it is destroyed.
        /// </summary>
        IEdgeScroll ITransportationObject.EdgeScroll {
            get { return edgeComponent; }
        }

        public ITransportationObject Target { get; internal set; }

        public Vector2 PlayerTransitionPosition { get; private set; }

        public Vector2 PlayerPosition { get; private set; }



        public Direction Direction { get; private set; }
        public int Width { get; set; }
        public int Height { get; set; }





        /// <summary>
        /// Both comparisons delegate to World helpers using each object's RoomID.
        /// </summary>
        public bool SameFloor(ITransportationObject other) {
            return World.IsSameFloor(RoomID, other.RoomID);
        }
        public bool SameZone(ITransportationObject other) {
            return World.IsSameZone(RoomID, other.RoomID);
        }

        /// <summary>
        /// Runs once, from the base CreateObject on first creation, after the prefab is
        /// instantiated and before visuals are created.
        /// </summary>
        protected override void SetCustomData() {
            base.SetCustomData();
            edgeComponent = (IEdgeScroll)Component;
            edgeComponent.Me = this;
            edgeComponent.LinkedObject = Target;
            edgeComponent.Direction = Direction;
            edgeComponent.RoomWidth = Width;
            edgeComponent.RoomHeight = Height;
        }

        /// <summary>
        /// Only stores the positions; nothing here passes them to the component.
        /// </summary>
        public void SetEdgeScrollPosition(Vector2 transitionStartPosition, Vector2 playerPosition) {
            PlayerTransitionPosition = transitionStartPosition;
            PlayerPosition = playerPosition;
        }

        protected override void CustomDestroy() {
            base.CustomDestroy();
            edgeComponent = null;
        }
    }
}
