using System;
using System.Collections.Generic;
using Core;
using Core.Collision;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Rectangle collision and the update order, run on the engine stand-in's frames.
    /// </summary>
    [Collection("Engine")]
    public class CoreTests
    {
        /// <summary>An IUpdatable that writes each call to a shared log.</summary>
        class Probe : IUpdatable
        {
            public readonly string Name;
            public readonly List<string> Log;
            public Action OnInitialize, OnTick;
            /// <summary>
            /// StartOrder and UpdateOrder default to 0; the ordering test gives each probe distinct
            /// values, so its expected log is fixed.
            /// </summary>
            public Probe(string name, List<string> log, int startOrder = 0, int updateOrder = 0)
            {
                Name = name; Log = log; StartOrder = startOrder; UpdateOrder = updateOrder;
            }
            public int UpdateOrder { get; set; }
            public int StartOrder { get; set; }
            public void Initialize() { Log.Add("init " + Name); if (OnInitialize != null) OnInitialize(); }
            public void Cleanup() { Log.Add("cleanup " + Name); }
            public void Tick() { Log.Add("tick " + Name); if (OnTick != null) OnTick(); }
            public void LateTick() { Log.Add("late " + Name); }
        }

        /// <summary>A fresh scene with an UpdateManager and a CollisionManager, started.</summary>
        static CollisionManager NewScene()
        {
            TestBed.NewScene();
            new GameObject("Updates").AddComponent<UpdateManager>();
            var manager = new GameObject("Collisions").AddComponent<CollisionManager>();
            // One frame is run so every test begins after the managers' first frame rather than
            // during it.
            Engine.Frame();
            return manager;
        }

        static RectCollider Collider(float x, float y, CollisionGroups group, params CollisionGroups[] collidesWith)
        {
            var collider = new GameObject(group.ToString()).AddComponent<RectCollider>();
            collider.ChangeTags(new[] { group }, collidesWith);
            // Making each collider its own Tag keeps every pair distinct, since CanColliderBeHere
            // ignores a collider whose Tag matches the mover's, as the test below shows.
            collider.Tag = collider;
            collider.Position = new Vector2(x, y);
            // Position is set before Register because registering at a point outside the grid
            // throws, as ColliderOutsideTheGridThrowsOnRegister shows.
            collider.Register();
            return collider;
        }

        static List<string> Hits(params RectCollider[] colliders)
        {
            var hits = new List<string>();
            foreach (var c in colliders)
                c.CollisionCallback += (self, other) => hits.Add(self.name + ">" + other.name);
            return hits;
        }

        [Fact]
        public void OverlappingCollidersReachTheCallbackOfTheGroupThatCollidesAndMovingApartEndsIt()
        {
            NewScene();
            var player = Collider(10, 10, CollisionGroups.Player, CollisionGroups.Enemy);
            var enemy = Collider(10.5f, 10.5f, CollisionGroups.Enemy);
            var hits = Hits(player, enemy);
            Engine.Frame();
            // Only "Player>Enemy" is expected: the enemy lists no groups it collides with, so only
            // the player's callback fires.
            Assert.Equal(new[] { "Player>Enemy" }, hits);

            hits.Clear();
            enemy.Position = new Vector2(30, 30);
            Engine.Frame();
            Assert.Empty(hits);

            // Offsets of 0.9 on each axis stay below the 1 at which edges meet, so the pair
            // overlaps again and the callback fires anew.
            enemy.Position = new Vector2(10.9f, 9.1f);
            Engine.Frame();
            Assert.Equal(new[] { "Player>Enemy" }, hits);
        }

        [Theory]
        [InlineData(11f, 10f, false)]   // edges touch only
        [InlineData(10.99f, 10f, true)]
        public void OnlyOverlappingBoxesCollide(float x, float y, bool expected)
        {
            // At x 11 the centres are one unit apart and the edges only touch, so there is no hit.
            // At 10.99 they overlap by 0.01 and hit. The test relies on Enemy being among the
            // groups that zCharacters covers.
            NewScene();
            var player = Collider(10, 10, CollisionGroups.Player, CollisionGroups.zCharacters);
            var hits = Hits(player);
            Collider(x, y, CollisionGroups.Enemy);
            Engine.Frame();
            Assert.Equal(expected, hits.Count > 0);
        }

        [Fact]
        public void BothDirectionsAreReportedAndDisabledOrDestroyedCollidersAreSkipped()
        {
            NewScene();
            var a = Collider(1, 1, CollisionGroups.Player, CollisionGroups.Enemy);
            var b = Collider(1.5f, 1, CollisionGroups.Enemy, CollisionGroups.Player);
            var hits = Hits(a, b);
            Engine.Frame();
            // Both colliders list each other's group, so each gets a callback, with the Player's
            // first.
            Assert.Equal(new[] { "Player>Enemy", "Enemy>Player" }, hits);

            hits.Clear();
            // A disabled collider gives no callback in either direction.
            b.enabled = false;
            Engine.Frame();
            Assert.Empty(hits);

            // Enabling it again first means the empty result below comes from the destruction, not
            // from the collider being disabled.
            b.enabled = true;
            UnityEngine.Object.Destroy(b.gameObject);
            Engine.Frame();
            // Hits from the frame in which Destroy was called are dropped, so only the frame after
            // it is checked.
            hits.Clear();
            Engine.Frame();
            Assert.Empty(hits);
        }

        [Fact]
        public void CanColliderBeHereFindsBlockersAndRaisesEventsOnRequest()
        {
            NewScene();
            var mover = Collider(20, 20, CollisionGroups.Player, CollisionGroups.Wall);
            var wall = Collider(22, 20, CollisionGroups.Wall, CollisionGroups.Player);
            var hits = Hits(mover, wall);

            // With no position given, the mover's own place is tested, and the wall is 2 units
            // away along x, so nothing blocks. At x 21.5 the two are 0.5 apart and overlap.
            Assert.True(CollisionManager.CanColliderBeHere(mover));
            Assert.False(CollisionManager.CanColliderBeHere(mover, new Vector2(21.5f, 20)));

            var found = new List<RectCollider>();
            // The list overload also collects the blockers, here just the wall, and raises no
            // callbacks.
            Assert.False(CollisionManager.CanColliderBeHere(mover, new Vector2(21.5f, 20), found));
            Assert.Equal(new[] { wall }, found);
            Assert.Empty(hits);

            // Passing true raises the callbacks of both sides, with the wall's first.
            Assert.False(CollisionManager.CanColliderBeHere(mover, new Vector2(21.5f, 20), true));
            Assert.Equal(new[] { "Wall>Player", "Player>Wall" }, hits);

            // A collider sharing the mover's Tag never blocks it.
            wall.Tag = mover.Tag;
            Assert.True(CollisionManager.CanColliderBeHere(mover, new Vector2(21.5f, 20)));
        }

        [Fact]
        public void BeamStopsAtTheNearestEdgeAndTellsOnlyThatCollider()
        {
            var manager = NewScene();
            var near = Collider(10, 5, CollisionGroups.Wall);
            var far = Collider(13, 5, CollisionGroups.Wall);
            var beamed = new List<string>();
            near.BeamedCallback += v => beamed.Add("near");
            far.BeamedCallback += v => beamed.Add("far");

            // Beam works in Unity space, where the 2D y is negated.
            float distance = manager.Beam(new Vector2(5, -5.5f), new Vector2(10, 0), CollisionTags.Wall);
            Assert.Equal(5f, distance, 3);
            Assert.Equal(new[] { "near" }, beamed);

            // With Enemy, which none of the walls match, the result is 10, the full length of the
            // direction vector.
            Assert.Equal(10f, manager.Beam(new Vector2(5, -5.5f), new Vector2(10, 0), CollisionTags.Enemy), 3);
            // All takes in every tag.
            Assert.Equal(5f, manager.Beam(new Vector2(5, -5.5f), new Vector2(10, 0), CollisionTags.All), 3);
        }

        [Fact]
        public void ColliderOutsideTheGridThrowsOnRegister()
        {
            NewScene();
            var collider = new GameObject().AddComponent<RectCollider>();
            collider.Position = new Vector2(200, 5);
            // At x 200 the collider lies outside the grid, and Register throws
            // IndexOutOfRangeException instead of placing it.
            Assert.Throws<IndexOutOfRangeException>(() => collider.Register());
        }

        [Fact]
        public void EachFrameRunsInputThenTicksByUpdateOrderThenCollisionsThenLateTicks()
        {
            NewScene();
            var log = new List<string>();
            new GameObject("Input").AddComponent<Input.Manager>();
            // A frame is run so the input manager has been through a frame before Attack is bound.
            Engine.Frame();
            Input.Manager.Bind("Attack", a => log.Add("input"));
            var player = Collider(10, 10, CollisionGroups.Player, CollisionGroups.Enemy);
            // Both colliders sit at 10,10 and overlap fully, so the collision step reaches the
            // player's callback during the frame.
            Collider(10, 10, CollisionGroups.Enemy);
            player.CollisionCallback += (s, o) => log.Add("collision");

            UpdateManager.Add(new Probe("a", log, startOrder: 3, updateOrder: 1));
            UpdateManager.Add(new Probe("b", log, startOrder: 1, updateOrder: 3));
            UpdateManager.Add(new Probe("c", log, startOrder: 2, updateOrder: 2));
            Engine.SetButton("Attack", true);
            Engine.Frame();
            // All three probes are initialised in the same frame before any tick, in StartOrder (b
            // 1, c 2, a 3). Ticks and late ticks follow UpdateOrder (a 1, c 2, b 3), with input
            // before the ticks and collisions between the ticks and the late ticks.
            Assert.Equal(new[] { "init b", "init c", "init a", "input", "tick a", "tick c", "tick b",
                                 "collision", "late a", "late c", "late b" }, log);
        }

        [Fact]
        public void PausedLayersAreSkipped()
        {
            NewScene();
            var log = new List<string>();
            // Added with no layer, this probe must be in World for the pause below to hold it,
            // which the assertions rely on.
            UpdateManager.Add(new Probe("world", log));
            UpdateManager.Add(new Probe("map", log), UpdateLayer.Map);
            UpdateManager.SetPause(UpdateLayer.World, true);
            Engine.Frame();
            Assert.DoesNotContain("tick world", log);
            Assert.Contains("tick map", log);

            log.Clear();
            // PauseAllExcept unpauses World and pauses Map, so only the world probe runs its tick
            // and late tick.
            UpdateManager.PauseAllExcept(UpdateLayer.World);
            Engine.Frame();
            Assert.Equal(new[] { "tick world", "late world" }, log);
        }

        [Fact]
        public void EntriesMayRemoveThemselvesOrAddOthersWhileRunning()
        {
            NewScene();
            var log = new List<string>();
            var quitter = new Probe("quitter", log, updateOrder: 1);
            // quitter removes itself during its own tick, so it ticks once and is then cleaned up.
            quitter.OnTick = () => UpdateManager.Remove(quitter);
            var once = new Probe("once", log);
            // once removes itself in Initialize, naming the Map layer it was added to, so it is
            // cleaned up without ever ticking.
            once.OnInitialize = () => UpdateManager.Remove(once, UpdateLayer.Map);
            var stayer = new Probe("stayer", log, updateOrder: 2);
            var late = new Probe("late", log);
            // stayer adds late from its tick only while "init late" is absent from the log, so
            // late is added in the first frame alone. The last assertion checks that late is
            // initialised before its first tick.
            stayer.OnTick = () => { if (!log.Contains("init late")) UpdateManager.Add(late); };
            UpdateManager.Add(quitter);
            UpdateManager.Add(once, UpdateLayer.Map);
            UpdateManager.Add(stayer);
            Engine.Frame();
            Engine.Frame();
            Assert.Single(log.FindAll(s => s == "tick quitter"));
            Assert.Contains("cleanup quitter", log);
            Assert.Contains("cleanup once", log);
            Assert.DoesNotContain("tick once", log);
            Assert.Equal(2, log.FindAll(s => s == "tick stayer").Count);
            Assert.True(log.IndexOf("init late") < log.IndexOf("tick late"));
        }
    }
}
