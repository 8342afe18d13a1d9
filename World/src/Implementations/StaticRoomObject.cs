/*
 * Reference-counts a single scene instance of a prefab placed at a tile, shared by every caller of
 * CreateObject. The first CreateObject instantiates the prefab under the owner room, lets
 * subclasses configure it through SetCustomData, then creates visuals; each Destroy undoes one
 * creation and the last one tears the instance down, calling CustomDestroy. Transition calls
 * forward to the live component, so they need one to exist.
 */
using Core;
using System;
using UnityEngine;
using World.Interfaces;
using World.Settings;

namespace World.Implementations
{
    internal class StaticRoomObject : IStaticRoomObject, IRoomObjectTransitions {

        /// <summary>
        /// Number of CreateObject calls not yet matched by Destroy.
        /// </summary>
        private int creationCount;

        internal StaticRoomObject(PrefabListItem prefab, Point tilePosition) {
            Prefab = prefab;
            TilePosition = tilePosition;

            creationCount = 0;
        }


        public ObjectType Type {
            get { return Prefab.Type; }
        }

        internal PrefabListItem Prefab { get; private set; }
        internal Point TilePosition { get; private set; }
        internal IRoomObject Component { get; private set; }

        internal virtual TileType TileType { get { return global::World.TileType.None; } }



        public IRoomObject CreateObject(IRoom owner) {
            creationCount++;
            // Later creations reuse the existing component and detach it from its parent rather
            // than moving it under the new owner.
            if (creationCount > 1) {
                Component.Transform.parent = null;
                return Component;
            }

            Component = (IRoomObject)GameObject.Instantiate(Prefab);
            Component.Transform.parent = owner.Transform;

            // SetCustomData runs before CreateVisuals, so subclasses can configure the component
            // before visuals are built.
            SetCustomData();

            Component.CreateVisuals(TilePosition, owner);
            return Component;
        }

        public void Destroy(IRoom owner) {
            creationCount--;
            // Only the call that brings the count back to 0 destroys anything; e.g. after two
            // creations the first Destroy just decrements.
            if (creationCount == 0) {
                Component.DestroyVisuals(owner);

                CustomDestroy();

                GameObject.Destroy(Component.Transform.gameObject);
                Component = null;
                return;
            }
            else if (creationCount < 0) {
                Debug.LogError("Destroying an object more times than it have been created.");
            }
        }

        protected virtual void SetCustomData() {}
        protected virtual void CustomDestroy() {}


        /// <summary>
        /// These forwards require a live component, that is, between the first CreateObject and the
        /// matching final Destroy.
        /// </summary>
        public void EnterTransitionBegin() {
            Component.EnterTransitionBegin();
        }
        public void EnterTransitionTick(float f) {
            Component.EnterTransitionTick(f);
        }
        public void EnterTransitionEnd() {
            Component.EnterTransitionEnd();
        }

        public void ExitTransitionBegin() {
            Component.ExitTransitionBegin();
        }
        public void ExitTransitionTick(float f) {
            Component.ExitTransitionTick(f);
        }
        public void ExitTransitionEnd() {
            Component.ExitTransitionEnd();
        }

        public void PreExitBegin() {
            Component.PreExitBegin();
        }
        public void PreExitTick(float f) {
            Component.PreExitTick(f);
        }
        public void PreExitEnd() {
            Component.PreExitEnd();
        }

    }
}
