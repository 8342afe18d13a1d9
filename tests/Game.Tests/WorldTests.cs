/*
 * Builds worlds through WorldFactory from level text and checks the parser, zones, floors, rooms
 * and the links and trigger groups between their objects. Build starts a new scene and gives every
 * type in PrefabTypes a bare prefab. It sets the factory settings' fields by name, wraps each
 * (name, text) pair as a TextAsset and runs the factory with the given unlocked triggers. Map
 * writes small one-row levels that reuse the shipped file's magic word, and RoomAt and Objects
 * pick out a room and its static objects of one type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using UnityEngine;
using World;
using World.Construction;
using World.Implementations;
using World.Interfaces;
using World.Settings;
using Xunit;
using WorldImpl = World.Implementations.World;
using WorldRoom = World.Implementations.Room;

namespace Game.Tests
{
    /// <summary>
    /// Shares the xUnit "Engine" collection, so these tests never run in parallel with the other
    /// tests in that collection.
    /// </summary>
    [Collection("Engine")]
    public class WorldTests
    {
        /// <summary>A prefab of any type; the build reads only its Type.</summary>
        public class Prefab : PrefabListItem
        {
            /// <summary>
            /// Set by Build for each prefab it makes; Type only returns it.
            /// </summary>
            public ObjectType type;
            public override ObjectType Type { get { return type; } }
        }

        /// <summary>The room prefab must be an IRoom; the build never creates it.</summary>
        public class RoomPrefab : Prefab, IRoom
        {
            public Transform Transform { get { return transform; } }
            public IRoomID RoomID { get { return null; } }
            public bool HaveFinishedLoading { get { return true; } }
            public void Initialize(RoomSetupData data) { }
            public void Destroy() { }
            public float LoadNextBatch() { return 1; }
            public void LoadAll() { }
            public void AddObject(IRoomObjectTransitions obj) { }
            public void RemoveObject(IRoomObjectTransitions obj) { }
            public void DeactivateAllEnemies(MonoBehaviour except) { }
            public void PreExitBegin(ITransportationObject o) { }
            public void PreExitTick(float f) { }
            public void PreExitEnd() { }
            public void ExitTransitionBegin(ITransportationObject o) { }
            public void ExitTransitionTick(float f) { }
            public void ExitTransitionEnd() { }
            public void EnterTransitionBegin(ITransportationObject o) { }
            public void EnterTransitionTick(float f) { }
            public void EnterTransitionEnd() { }
        }

        /// <summary>
        /// IsTriggerUnlocked always answers false, so in these tests a trigger can start on only
        /// through the unlocked list passed to Build.
        /// </summary>
        class NoProfile : IProfile
        {
            public bool IsTriggerUnlocked(int triggerTag, string zoneName, int floorIndex, int roomX, int roomY) { return false; }
        }

        /// <summary>
        /// A positional record: its five parameters become the properties that ITriggerUnlocked
        /// reads.
        /// </summary>
        record Unlocked(string ZoneID, int FloorIndex, int RoomX, int RoomY, int GroupID) : ITriggerUnlocked;

        /// <summary>
        /// Only these types get a prefab; a tile of any other type, such as a chest, is left out of
        /// the built room.
        /// </summary>
        static readonly ObjectType[] PrefabTypes =
        {
            ObjectType.Room, ObjectType.EdgeScroll, ObjectType.PlayerSpawn, ObjectType.Door, ObjectType.ZoneDoor,
            ObjectType.Gate, ObjectType.TriggerPad, ObjectType.Stair, ObjectType.Warp,
        };

        /// <summary>
        /// Read once, when the class is first used, from the shipped MAINPATH1 level under the test
        /// root.
        /// </summary>
        static readonly string Shipped = File.ReadAllText(Path.Combine(TestBed.Root, "data", "levels", "MAINPATH1.txt"));
        /// <summary>
        /// The first space-separated word of the shipped file; Map and the parser test write it as
        /// their header, so a valid header keeps matching what the parser accepts.
        /// </summary>
        static readonly string Magic = Shipped.Split(' ')[0];

        /// <summary>A one-row floor, one room a fill digit, then the given blocks.</summary>
        static string Map(string fills, params string[] blocks)
        {
            // One block per fill character, at x = (i + 1) * 17 and y 13, with size, lighting and
            // shadow 0; for example "001" gives blocks at x 17, 34 and 51 with fills 0, 0 and 1.
            var rooms = fills.Select((f, i) => "{801 " + (i + 1) * 17 + " 13 size 0 lighting 0 shadow 0 fill " + f + "}");
            // The header is the magic word and version 2, then a count line written with 2 added:
            // "00" writes 4 and 3, which the parser reads back as 2 rooms across and 1 down.
            return Magic + " 2\n" + (fills.Length + 2) + " 3 17 13\n" + string.Join("\n", rooms.Concat(blocks)) + "\n";
        }

        static IWorld Build(List<ITriggerUnlocked> unlocked, params (string name, string text)[] files)
        {
            TestBed.NewScene();
            TestBed.Constants();
            var prefabs = PrefabTypes.Select(t =>
            {
                // AddComponent returns a Component; the cast to Prefab holds for the room too,
                // since RoomPrefab derives from Prefab.
                var p = (Prefab)new GameObject(t.ToString()).AddComponent(t == ObjectType.Room ? typeof(RoomPrefab) : typeof(Prefab));
                p.type = t;
                return (PrefabListItem)p;
            }).ToArray();
            // PrefabList is looked up by name in the assembly that holds WorldFactory and created
            // through ScriptableObject.CreateInstance.
            var list = ScriptableObject.CreateInstance(typeof(WorldFactory).Assembly.GetType("World.Settings.PrefabList"));
            Engine.SetField(list, "_entries", prefabs);
            var settings = ScriptableObject.CreateInstance<WorldFactorySettings>();
            Engine.SetField(settings, "_prefabMap", list);
            Engine.SetField(settings, "_localDebug", ScriptableObject.CreateInstance<Core.ConstantTypes.LocalDebug>());
            // Each asset's name is the level file name, which decides its zone and floor.
            Engine.SetField(settings, "_levelFiles", files.Select(f =>
            {
                var asset = new TextAsset();
                asset.name = f.name;
                Engine.SetField(asset, "content", f.text);
                return asset;
            }).ToArray());
            // A null list becomes an empty one, so Build(null, ...) means no saved triggers.
            return new WorldFactory(settings).Build(unlocked ?? new List<ITriggerUnlocked>(), new NoProfile());
        }

        static WorldRoom RoomAt(IWorld world, string zone, int floor, int x)
        {
            // Index [x, 0] reads the first row; every level Map writes has a single row.
            return ((WorldImpl)world).Zones.Single(z => z.Name == zone).Floors[floor].Rooms[x, 0];
        }

        static ITransportationObject[] Objects(WorldRoom room, ObjectType type)
        {
            // The Cast throws if a static object of the given type is not an
            // ITransportationObject.
            return room.Data.StaticObjects.Where(o => o.Type == type).Cast<ITransportationObject>().ToArray();
        }

        [Fact]
        public void BuildsTheShippedLevelIntoLinkedRooms()
        {
            var world = Build(null, ("MAINPATH1", Shipped));
            var zone = Assert.Single(((WorldImpl)world).Zones);
            Assert.Equal("MAINPATH", zone.Name);
            WorldRoom a = RoomAt(world, "MAINPATH", 0, 0), b = RoomAt(world, "MAINPATH", 0, 1), c = RoomAt(world, "MAINPATH", 0, 2);
            Assert.Single(Objects(a, ObjectType.PlayerSpawn));
            // Room 0's single edge scroll leads to room 1, and the doors of rooms 1 and 2 point at
            // each other.
            Assert.Same(b.RoomID, Assert.Single(Objects(a, ObjectType.EdgeScroll)).Target.RoomID);
            Assert.Same(c.RoomID, Assert.Single(Objects(b, ObjectType.Door)).Target.RoomID);
            Assert.Same(b.RoomID, Assert.Single(Objects(c, ObjectType.Door)).Target.RoomID);
            // Group 1 of room 2 has gates linked to it and, with nothing saved, is not all on.
            var group = (TriggerGroup)c.Data.TriggerGroups.Single(g => g.GroupID == 1);
            Assert.True(group.HaveLinkedGates);
            Assert.False(group.IsAllTriggersOn);
        }

        [Theory]
        [InlineData("NotAMap 2")]
        [InlineData("MAGIC 3")]
        public void ParserRefusesAWrongMagicWordOrVersion(string header)
        {
            var parser = new Parser();
            // The magic word and version 2 pass in Map; a different word or version 3 must throw
            // ParseException.
            Assert.Throws<ParseException>(() => parser.LoadWorld(header.Replace("MAGIC", Magic) + " 3 3 17 13\n{801 17 13}\n"));
        }

        [Fact]
        public void ParserReadsCountsLessTwoAndBracketedValues()
        {
            var parser = new Parser();
            // The brackets keep "a b c" together as one value with its spaces.
            parser.LoadWorld(Map("00", "{212 20 14 message [a b c] tag 7}"));
            Assert.Equal(2, parser.RoomHorizontalCount);
            Assert.Equal(1, parser.RoomVerticalCount);
            // The sign block comes after the room blocks, so it is the last tile read.
            var tile = parser.FileTiles.Last();
            Assert.Equal(new Point(20, 14), tile.Position);
            Assert.Equal(ObjectType.Sign, tile.Type);
            Assert.Equal("a b c", tile.Variables["message"].StringValue);
            Assert.Equal(7, tile.Variables["tag"].IntValue);
        }

        [Fact]
        public void FilesGroupIntoZonesByTheNameBeforeTheFirstDigit()
        {
            var map = Map("0");
            // Names are upper-cased up to the first digit, so "Cave1" and "cave2" share zone CAVE
            // as floors 0 and 1.
            var zones = ((WorldImpl)Build(null, ("Cave1", map), ("Fire1", map), ("cave2", map))).Zones;
            Assert.Equal(new[] { "CAVE", "FIRE" }, zones.Select(z => z.Name));
            Assert.Equal(new[] { 0, 1 }, zones[0].Floors.Select(f => f.Index));
        }

        [Theory]
        [InlineData("Cave", typeof(ArgumentOutOfRangeException))]
        [InlineData("Cave1b", typeof(FormatException))]
        public void AFileNameWithoutAFloorNumberStopsTheBuild(string name, Type exception)
        {
            // "Cave" has no digit at all and "Cave1b" has a non-numeric floor part; each fails
            // with the given exception.
            Assert.Throws(exception, () => Build(null, (name, Map("0"))));
        }

        [Fact]
        public void TilesBecomeTileTypesAndTypesWithoutAPrefabAreSkipped()
        {
            // Four blocks at x 20 to 23; the asserts show the tile type each becomes, and the 207
            // block, whose type has no prefab, leaves neither a tile type nor a Chest object.
            var room = RoomAt(Build(null, ("Z1", Map("0", "{101 20 14 image 5}", "{101 21 14 image 1}", "{208 22 14}", "{207 23 14 prize 1}"))), "Z", 0, 0);
            Assert.Equal(TileType.WallCornerRightUp, room.GetTileTypeAt(new Point(20, 14)));
            Assert.Equal(TileType.Wall, room.GetTileTypeAt(new Point(21, 14)));
            Assert.Equal(TileType.Sand, room.GetTileTypeAt(new Point(22, 14)));
            Assert.Equal(TileType.None, room.GetTileTypeAt(new Point(23, 14)));
            Assert.DoesNotContain(room.Data.StaticObjects, o => o.Type == ObjectType.Chest);
        }

        [Fact]
        public void EdgeScrollsLinkOnlyEnabledNeighbours()
        {
            // The rooms with fill 0 link to each other by one edge scroll each; the room with fill
            // 1 gets none.
            var world = Build(null, ("Z1", Map("001")));
            Assert.Single(Objects(RoomAt(world, "Z", 0, 0), ObjectType.EdgeScroll));
            Assert.Single(Objects(RoomAt(world, "Z", 0, 1), ObjectType.EdgeScroll));
            Assert.Empty(Objects(RoomAt(world, "Z", 0, 2), ObjectType.EdgeScroll));
        }

        [Fact]
        public void ADoorWithoutAPartnerStopsTheBuild()
        {
            // A lone door block with nothing matching it in the other room makes the build throw
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => Build(null, ("Z1", Map("00", "{201 33 19 trigger 0 facing 0 tag 0}"))));
        }

        [Fact]
        public void StairsLinkAcrossFloorsAndWarpsAndZoneDoorsAcrossZones()
        {
            // The A1 and A2 stairs pair across floors, the warps with destination 5 pair across
            // zones, and each zone door names the other's zone and swaps tag and tagdest (3 and
            // 4).
            var world = Build(null,
                ("A1", Map("0", "{902 20 14}", "{214 21 14 zone b roomx 1 roomy 1 floordest 1 tag 3 tagdest 4 direction 2}", "{903 22 14 destination 5}")),
                ("A2", Map("0", "{902 20 14}")),
                ("B1", Map("0", "{903 20 14 destination 5}", "{214 21 14 zone a roomx 1 roomy 1 floordest 1 tag 4 tagdest 3 direction 2}", "{101 22 14 image 0}")));
            WorldRoom a1 = RoomAt(world, "A", 0, 0), a2 = RoomAt(world, "A", 1, 0), b1 = RoomAt(world, "B", 0, 0);
            Assert.Same(a2.RoomID, Objects(a1, ObjectType.Stair)[0].Target.RoomID);
            Assert.Same(a1.RoomID, Objects(a2, ObjectType.Stair)[0].Target.RoomID);
            Assert.Same(b1.RoomID, Objects(a1, ObjectType.Warp)[0].Target.RoomID);
            Assert.Same(a1.RoomID, Objects(b1, ObjectType.Warp)[0].Target.RoomID);
            Assert.Same(b1.RoomID, Objects(a1, ObjectType.ZoneDoor)[0].Target.RoomID);
            Assert.Same(a1.RoomID, Objects(b1, ObjectType.ZoneDoor)[0].Target.RoomID);
        }

        [Fact]
        public void UnlockedTriggersStartOnUnlessAGateLinksTheirGroup()
        {
            // Tag 1 has a gate block at 21,14; tags 2 and 3 have only trigger blocks.
            var map = Map("0", "{301 20 14 tag 1}", "{202 21 14 tag 1}", "{301 22 14 tag 2}", "{301 23 14 tag 3}");
            // Group 3 is saved in zone Y, not Z; group -2 is saved for room 0,0 of Z, and the
            // monster group is expected on.
            var unlocked = new List<ITriggerUnlocked> { new Unlocked("Z", 0, 0, 0, 1), new Unlocked("Z", 0, 0, 0, 2), new Unlocked("Z", 0, 0, 0, -2), new Unlocked("Y", 0, 0, 0, 3) };
            var data = RoomAt(Build(unlocked, ("Z1", map)), "Z", 0, 0).Data;
            // Group 1 stays off although saved, because a gate links it.
            Assert.False(data.TriggerGroups.Single(g => g.GroupID == 1).IsAllTriggersOn);
            Assert.True(data.TriggerGroups.Single(g => g.GroupID == 2).IsAllTriggersOn);
            Assert.False(data.TriggerGroups.Single(g => g.GroupID == 3).IsAllTriggersOn);
            Assert.True(data.MonsterTriggerGroup.IsAllTriggersOn);
        }

        /// <summary>
        /// A room's bombable doors (walled beside, as the map's door lines need) get groups counting
        /// down from BombableDoor in the file's order; a saved group opens its own door alone.
        /// </summary>
        [Fact]
        public void ASavedBombableDoorGroupStartsOnlyItsOwnDoorOpen()
        {
            // Two door pairs, at y 15 and y 20, each with facings 0 and 2 and walls at x 32 and
            // 35.
            var map = Map("00", new[] { 15, 20 }.SelectMany(y => new[] { "{201 33 " + y + " trigger 3 facing 0 tag 0}", "{201 34 " + y + " trigger 3 facing 2 tag 0}",
                "{101 32 " + y + " image 0}", "{101 35 " + y + " image 0}" }).ToArray());
            TestBed.NewScene();
            // Constants must be set up before Core.Constants.Triggers.BombableDoor is read on the
            // next line; Build sets them up again.
            TestBed.Constants();
            // Counting down in file order, the y 15 pair gets BombableDoor and the y 20 pair gets
            // BombableDoor - 1, so only the y 20 door is saved.
            var unlocked = new List<ITriggerUnlocked> { new Unlocked("Z", 0, 0, 0, Core.Constants.Triggers.BombableDoor - 1) };
            // The auto-properties' backing fields are read by name, and the doors are sorted by
            // tile row so index 0 is the y 15 door.
            var doors = Objects(RoomAt(Build(unlocked, ("Z1", map)), "Z", 0, 0), ObjectType.Door).OrderBy(d => ((Point)Builder.Get(d, "<TilePosition>k__BackingField")).Y)
                .Select(d => (ITriggerGroup)Builder.Get(d, "<TriggerGroup>k__BackingField")).ToArray();
            Assert.False(doors[0].IsAllTriggersOn);
            Assert.True(doors[1].IsAllTriggersOn);
        }

        /// <summary>
        /// Walls along 20..22,14 and 20,14..16 of a shadowed room: each floor tile below, right or
        /// below-right of them gets the shape its casters above, left and above-left make.
        /// </summary>
        [Fact]
        public void WallsCastShadowsShapedByTheCastersAboveAndLeft()
        {
            var walls = new[] { "20 14", "21 14", "22 14", "20 15", "20 16" }.Select(p => "{101 " + p + " image 0}").ToArray();
            // Turning shadow to 1 makes the room cast shadows.
            var room = RoomAt(Build(null, ("Z1", Map("0", walls).Replace("shadow 0", "shadow 1"))), "Z", 0, 0);
            var map = ScriptableObject.CreateInstance<WallShadowMap>();
            // Each shadow shape gets a bare transform; shadows are copied from them, so their
            // names end in "(Clone)".
            foreach (var name in new[] { "lShape", "horizontalEdge", "verticalEdge", "box", "horizontal", "vertical" })
                Engine.SetField(map, "_" + name, new GameObject(name).transform);
            // Create gives the room its RoomComponent, under whose first child the shadows are
            // placed.
            room.Create();
            World.Factories.ShadowFactory.CreateShadows(room.RoomID, map);
            var holder = room.RoomComponent.Transform.GetChild(0);
            // Tile rows grow downward while world y grows upward, so y is negated to get back tile
            // coordinates.
            var shadows = Enumerable.Range(0, holder.childCount).Select(i => holder.GetChild(i)).Select(t => t.name + " " + t.position.x + "," + -t.position.y);
            // Sorted by ordinal comparison, so the check does not depend on the order the shadows
            // were created.
            Assert.Equal(new[] { "box(Clone) 21,17", "box(Clone) 23,15", "horizontal(Clone) 22,15", "horizontalEdge(Clone) 20,17", "lShape(Clone) 21,15",
                "vertical(Clone) 21,16", "verticalEdge(Clone) 23,14" }, shadows.OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
