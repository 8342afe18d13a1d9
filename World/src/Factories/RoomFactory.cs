/*
 * Builds one room of a floor from raw tile entries, in stages. AddObject queues entries,
 * CreateObjects sorts them into tile and decoration maps and typed object lists, and CreateRoom
 * builds the Room with its trigger groups and links gates and events to those groups.
 * LinkRoomDoorsAndTrees then pairs doors and edge scrolls with those of neighboring factories in a
 * grid indexed by room position and pulls in nearby trees, and LinkTriggerGroups joins the trigger
 * groups of paired doors. The order matters: each stage reads lists or values that the earlier
 * stages fill in this factory and in its neighbors, such as door.RoomID, triggerGroups and
 * door.Target.
 */
namespace World.Factories
{
    using System.Collections.Generic;
    using Construction;
    using Core;
    using Utility = Core.Utility;
    using Implementations;
    using RoomObjects = Implementations.RoomObjects;
    using Settings;

    internal class RoomFactory
    {
        /// <summary>
        /// Supplies the zone name, floor index and floor name used to match unlocked-trigger
        /// records and to label error messages.
        /// </summary>
        private FloorFactory floorFactory;
        /// <summary>
        /// Entries queued by AddObject; CreateObjects reads them once, so entries added afterwards
        /// are never built.
        /// </summary>
        private List<FileTile> rawObjects;
        /// <summary>
        /// The room's own entry, whose "size", "lighting", "shadow" and "fill" variables the
        /// constructor reads.
        /// </summary>
        private FileTile roomInfo;
        /// <summary>
        /// Objects built from prefabs plus the four edge scrolls, handed to the Room through
        /// RoomSetupData.StaticObjects; LinkEdgeScroll later removes unpaired edge scrolls from it
        /// and LinkTrees appends trees from neighboring rooms.
        /// </summary>
        private List<Interfaces.IStaticRoomObject> staticObjects;

        /// <summary>
        /// Door positions gathered in CreateObjects, passed to ShadowFactory only when
        /// HasWallShadows is set.
        /// </summary>
        private List<Point> shadowObjectPositions;
        private List<RoomObjects.Door> doors;
        private List<RoomObjects.Gate> gates;
        private List<RoomObjects.TriggeredEvent> events;
        private List<RoomObjects.BaseTrigger> triggers;
        private List<RoomObjects.Track> tracks;
        /// <summary>
        /// Kept apart from the other objects so that neighboring factories can read them in their
        /// LinkTrees.
        /// </summary>
        private List<Implementations.StaticRoomObject> trees;
        /// <summary>
        /// Every group created in CreateTriggers, fixed groups included; gates, events and doors
        /// find their group here by ID.
        /// </summary>
        private List<Interfaces.ITriggerGroup> triggerGroups;
        /// <summary>
        /// Starts at Constants.Triggers.BombableDoor and drops by one for each bombable door, so
        /// each such door gets a distinct group ID.
        /// </summary>
        private int nextBombableID;

        /// <summary>
        /// Keyed with PointComparer; Dictionary.Add throws when two entries register the same tile
        /// position.
        /// </summary>
        private Dictionary<Point, TileType> tileTypes;
        private Dictionary<Point, int> decorationTypes;
        private List<Point> wallPositions;

        /// <summary>
        /// One edge scroll per Direction value 0 to 3, indexed by casting the direction to int, so
        /// FlipDirection of an index gives the matching slot in a neighbor.
        /// </summary>
        private RoomObjects.EdgeScroll[] edgeScrolls;

        public List<FileTile> RawObjects
        {
            get { return rawObjects; }
        }

        /// <summary>
        /// A "fill" value of 0 leaves the room enabled; any other value, for example 2, gives
        /// Enabled false and Fill 2.
        /// </summary>
        internal RoomFactory(FileTile roomInfo, Point roomIndex, FloorFactory floorFactory)
        {
            this.roomInfo = roomInfo;
            this.floorFactory = floorFactory;
            rawObjects = new List<FileTile>();
            RoomIndex = roomIndex;
            Size = (RoomSize)roomInfo.Variables["size"].IntValue;
            LightingIndex = roomInfo.Variables["lighting"].IntValue;
            HasWallShadows = roomInfo.Variables["shadow"].IntValue == 1;
            Enabled = roomInfo.Variables["fill"].IntValue == 0;
            Fill = roomInfo.Variables["fill"].IntValue;

            nextBombableID = Constants.Triggers.BombableDoor;
        }

        /// <summary>
        /// The grid cell with the lowest X and Y the room covers; larger rooms extend right (+X)
        /// and down (+Y) from it, as GetNeighborPositions shows.
        /// </summary>
        public Point RoomIndex { get; private set; }

        internal RoomSize Size { get; private set; }

        public int LightingIndex { get; private set; }

        public bool HasWallShadows { get; private set; }

        public bool Enabled { get; private set; }

        public int Fill { get; private set; }

        internal Room Room { get; private set; }

        /// <summary>
        /// Set in CreateObjects; if a room holds several spawns, the last one built is kept.
        /// </summary>
        internal RoomObjects.PlayerSpawn PlayerSpawn { get; private set; }

        internal List<RoomObjects.Door> ZoneDoors { get; private set; }

        internal List<RoomObjects.TeleportDestination> TeleportDestinations { get; private set; }

        internal List<RoomObjects.Warp> Warps { get; private set; }

        /// <summary>
        /// A room is expected to hold one stair; CreateObjects logs an error for each extra one and
        /// keeps the last.
        /// </summary>
        internal RoomObjects.Stair Stair { get; private set; }

        /// <summary>
        /// This flag and the next three are set at the start of their stage, before the stage's
        /// work runs.
        /// </summary>
        public bool ObjectsCreated { get; private set; }

        public bool RoomCreated { get; private set; }

        public bool DoorsLinked { get; private set; }

        public bool TriggersLinked { get; private set; }

        public bool TracksLinked { get; private set; }

        /// <summary>
        /// Must be called before CreateObjects, which reads the queued entries once.
        /// </summary>
        internal void AddObject(FileTile obj)
        {
            rawObjects.Add(obj);
        }

        /// <summary>
        /// Returns the grid cells bordering the room on one side, one cell for each of the room's
        /// cells along that side. For a 2x2 room at (3,4), Right gives (5,4) and (5,5), and Up
        /// gives (3,3) and (4,3). Cells may lie outside the grid, so callers that index with them
        /// must check bounds.
        /// </summary>
        public Point[] GetNeighborPositions(Direction neighborDirection)
        {
            var neighborPosition = Utility.Position.GetPointFromDirection(neighborDirection);

            switch (Size)
            {
                case RoomSize.Size1x1:
                    return new Point[] { RoomIndex + neighborPosition };
                case RoomSize.Size2x1:
                    if (neighborDirection == Direction.Up || neighborDirection == Direction.Down)
                    {
                        return new Point[] { RoomIndex + neighborPosition, RoomIndex + new Point(neighborPosition.X + 1, neighborPosition.Y) };
                    }
                    else if (neighborDirection == Direction.Left)
                    {
                        // A 2x1 room is one cell tall, so Left and Right each border a single
                        // cell; Right starts two columns over because the room covers two.
                        return new Point[] { RoomIndex - new Point(1, 0) };
                    }
                    else
                    {
                        return new Point[] { RoomIndex + new Point(2, 0) };
                    }
                case RoomSize.Size1x2:
                    if (neighborDirection == Direction.Left || neighborDirection == Direction.Right)
                    {
                        return new Point[] { RoomIndex + neighborPosition, RoomIndex + new Point(neighborPosition.X, neighborPosition.Y + 1) };
                    }
                    else if (neighborDirection == Direction.Up)
                    {
                        // A 1x2 room is one cell wide, so Up and Down each border a single cell;
                        // Down starts two rows below because the room covers two.
                        return new Point[] { RoomIndex - new Point(0, 1) };
                    }
                    else
                    {
                        return new Point[] { RoomIndex + new Point(0, 2) };
                    }
                case RoomSize.Size2x2:
                    var neighborPositions = new Point[2];
                    if (neighborDirection == Direction.Left)
                    {
                        neighborPositions[0] = RoomIndex + new Point(-1, 0);
                        neighborPositions[1] = RoomIndex + new Point(-1, 1);
                    }
                    else if (neighborDirection == Direction.Right)
                    {
                        neighborPositions[0] = RoomIndex + new Point(2, 0);
                        neighborPositions[1] = RoomIndex + new Point(2, 1);
                    }
                    else if (neighborDirection == Direction.Up)
                    {
                        neighborPositions[0] = RoomIndex + new Point(0, -1);
                        neighborPositions[1] = RoomIndex + new Point(1, -1);
                    }
                    else
                    {
                        neighborPositions[0] = RoomIndex + new Point(0, 2);
                        neighborPositions[1] = RoomIndex + new Point(1, 2);
                    }
                    return neighborPositions;
            }
            // A size matching no case is treated like 1x1.
            return new Point[] { RoomIndex + neighborPosition };
        }

        /// <summary>
        /// Allocates every list and map, then sorts each raw entry. Walls, sand, spike floors and
        /// decorations only become map entries, while other types found in prefabList become
        /// objects that are added to staticObjects and to at most one typed list. Types in neither
        /// group are dropped. Must run before CreateRoom, and in every neighbor before this
        /// factory's LinkRoomDoorsAndTrees, which reads neighbors' doors, edge scrolls and trees.
        /// </summary>
        internal void CreateObjects(PrefabList prefabList)
        {
            ObjectsCreated = true;
            edgeScrolls = new RoomObjects.EdgeScroll[4];
            // Sized for one object per raw entry plus the four edge scrolls.
            staticObjects = new List<Interfaces.IStaticRoomObject>(rawObjects.Count + edgeScrolls.Length);
            shadowObjectPositions = new List<Point>();
            doors = new List<RoomObjects.Door>();
            gates = new List<RoomObjects.Gate>();
            events = new List<RoomObjects.TriggeredEvent>();
            triggers = new List<RoomObjects.BaseTrigger>();
            trees = new List<StaticRoomObject>();

            tileTypes = new Dictionary<Point, TileType>(PointComparer.Comparer);
            decorationTypes = new Dictionary<Point, int>(PointComparer.Comparer);

            ZoneDoors = new List<RoomObjects.Door>();
            TeleportDestinations = new List<RoomObjects.TeleportDestination>();
            Warps = new List<RoomObjects.Warp>();
            wallPositions = new List<Point>();
            tracks = new List<RoomObjects.Track>();

            foreach (var rawObject in rawObjects)
            {
                if (rawObject.Type == ObjectType.Wall)
                {
                    TileType tileType;

                    // Image values 5 to 8 select the four corner tile types; any other value gives
                    // a plain wall.
                    switch (rawObject.Variables["image"].IntValue)
                    {
                        case 5:
                            tileType = TileType.WallCornerRightUp; break;
                        case 6:
                            tileType = TileType.WallCornerUpLeft; break;
                        case 7:
                            tileType = TileType.WallCornerLeftDown; break;
                        case 8:
                            tileType = TileType.WallCornerDownRight; break;
                        default:
                            tileType = TileType.Wall; break;
                    }

                    tileTypes.Add(rawObject.Position, tileType);
                }
                else if (rawObject.Type == ObjectType.Sand)
                {
                    tileTypes.Add(rawObject.Position, TileType.Sand);
                }
                else if (rawObject.Type == ObjectType.SpikeFloor)
                {
                    tileTypes.Add(rawObject.Position, TileType.SpikeFloor);
                }
                else if (rawObject.Type == ObjectType.Decoration)
                {
                    decorationTypes.Add(new Point(rawObject.X, rawObject.Y), rawObject.Variables["image"].IntValue);
                }
                else if (prefabList.Contains(rawObject.Type))
                {
                    var staticObject = RoomObjects.ObjectFactory.CreateObject(prefabList, rawObject);
                    staticObjects.Add(staticObject);
                    // The object's own tile type is registered at its TilePosition, which need not
                    // equal the entry's position.
                    if (staticObject.TileType != TileType.None)
                    {
                        tileTypes.Add(staticObject.TilePosition, staticObject.TileType);
                    }
                    if (rawObject.Type == ObjectType.Door ||
                        rawObject.Type == ObjectType.Wall)
                    {
                        shadowObjectPositions.Add(rawObject.Position);
                    }
                    if (rawObject.Type == ObjectType.Wall)
                    {
                        wallPositions.Add(rawObject.Position);
                    }
                    // Each cast relies on ObjectFactory returning the class matching the entry
                    // type; a mismatch throws InvalidCastException.
                    if (rawObject.Type == ObjectType.Door)
                    {
                        doors.Add((RoomObjects.Door)staticObject);
                    }
                    else if (rawObject.Type == ObjectType.TriggeredEvent)
                    {
                        events.Add((RoomObjects.TriggeredEvent)staticObject);
                    }
                    else if (IsTrigger(rawObject.Type))
                    {
                        triggers.Add((RoomObjects.BaseTrigger)staticObject);
                    }
                    else if (rawObject.Type == ObjectType.ZoneDoor)
                    {
                        ZoneDoors.Add((RoomObjects.Door)staticObject);
                    }
                    else if (rawObject.Type == ObjectType.TeleportDestination)
                    {
                        TeleportDestinations.Add((RoomObjects.TeleportDestination)staticObject);
                    }
                    else if (rawObject.Type == ObjectType.Warp)
                    {
                        Warps.Add((RoomObjects.Warp)staticObject);
                    }
                    else if (rawObject.Type == ObjectType.Stair)
                    {
                        if (Stair != null)
                        {
                            var roomIndex = Utility.Position.ToRoomIndex(rawObject.Position);
                            var roomName = GetRoomCoordinateName(roomIndex);
                            UnityEngine.Debug.LogError("More than one stair in the same room. " + roomName + " on floor " + this.floorFactory.Name);
                        }
                        Stair = (RoomObjects.Stair)staticObject;
                        // A stair without its own tile type is still marked as TileType.Stair in
                        // the tile map.
                        if (staticObject.TileType == TileType.None)
                        {
                            tileTypes.Add(staticObject.TilePosition, TileType.Stair);
                        }
                    }
                    else if (rawObject.Type == ObjectType.PlayerSpawn)
                    {
                        PlayerSpawn = (RoomObjects.PlayerSpawn)staticObject;
                    }
                    else if (rawObject.Type == ObjectType.Gate)
                    {
                        gates.Add((RoomObjects.Gate)staticObject);
                    }
                    else if (rawObject.Type == ObjectType.Tree)
                    {
                        trees.Add(staticObject);
                    }
                    else if (rawObject.Type == ObjectType.Track)
                    {
                        tracks.Add((RoomObjects.Track)staticObject);
                    }
                }
            }

            // The prefab list must contain an EdgeScroll entry for this lookup.
            var edgeScrollPrefabListItem = prefabList[ObjectType.EdgeScroll];

            // All four edge scrolls start at the room's origin tile and differ only by direction;
            // the ones LinkEdgeScroll cannot pair are removed from staticObjects again.
            for (var direction = 0; direction < edgeScrolls.Length; direction++)
            {
                var tilePosition = Utility.Position.ToTilePositionFromRoom(RoomIndex);
                edgeScrolls[direction] = new RoomObjects.EdgeScroll(edgeScrollPrefabListItem, tilePosition, (Direction)direction);
                staticObjects.Add(edgeScrolls[direction]);
            }
        }

        /// <summary>
        /// Returns true if the object is a trigger.
        /// </summary>
        private bool IsTrigger(ObjectType objectType)
        {
            // Only these four types count, so objects of any other type never receive a Trigger in
            // CreateTriggers.
            switch (objectType)
            {
                case ObjectType.TriggerPad: return true;
                case ObjectType.TriggerCrystal: return true;
                case ObjectType.TriggerTorch: return true;
                case ObjectType.TriggerFireBasin: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Turns a grid position into a label such as "{C-5}": X picks a column letter counting
        /// from 'A' and Y becomes a 1-based row. For (2,4), 'A' + 2 gives 'C' and 4 + 1 gives 5.
        /// The doubled braces in the format string are literal braces, and X values past 25 run
        /// into the characters after 'Z'.
        /// </summary>
        public static string GetRoomCoordinateName(Point roomPosition)
        {
            char columnCharacter = (char)('A' + roomPosition.X);
            return string.Format("{{{0}-{1}}}", columnCharacter, roomPosition.Y + 1);
        }

        /// <summary>
        /// Requires CreateObjects first, since it hands over staticObjects, tileTypes and
        /// decorationTypes. CreateTriggers must run before LinkGatesToTriggers and
        /// LinkEventsToTriggers because both search triggerGroups. Only after the Room exists can
        /// its RoomID be copied to the objects below.
        /// </summary>
        internal Room CreateRoom(PrefabListItem roomPrefab, List<Interfaces.ITriggerUnlocked> listOfUnlockedTriggers)
        {
            RoomCreated = true;
            string roomName = "Room " + GetRoomCoordinateName(RoomIndex);
            int width, height;
            GetSize(out width, out height);
            // Sizes are converted from cells to tiles; a 2x1 room is 2 × TileCountHorizontal wide
            // and 1 × TileCountVertical tall.
            width *= Constants.Room.TileCountHorizontal;
            height *= Constants.Room.TileCountVertical;
            var roomData = new RoomSetupData();
            roomData.Name = roomName;
            roomData.Width = width;
            roomData.Height = height;
            roomData.LightIndex = LightingIndex;
            roomData.Fill = this.Fill;
            roomData.Index = RoomIndex;
            roomData.StaticObjects = staticObjects;
            // roomData is passed here before CreateTriggers fills its TriggerGroups and
            // MonsterTriggerGroup, so those values are set on the same object afterwards.
            Room = new Room(roomPrefab, tileTypes, decorationTypes, roomData);
            if (HasWallShadows)
            {
                ShadowFactory.FindShadowTypes(shadowObjectPositions, Room);
            }
            CreateTriggers(roomData, listOfUnlockedTriggers);
            LinkGatesToTriggers();
            LinkEventsToTriggers();

            foreach (var door in doors)
            {
                door.RoomID = Room.RoomID;
            }
            foreach (var teleportDestination in TeleportDestinations)
            {
                teleportDestination.RoomID = Room.RoomID;
            }
            foreach (var warp in Warps)
            {
                warp.RoomID = Room.RoomID;
            }
            foreach (var zoneDoor in ZoneDoors)
            {
                zoneDoor.RoomID = Room.RoomID;
            }
            if (Stair != null)
            {
                Stair.RoomID = Room.RoomID;
            }
            if (PlayerSpawn != null)
            {
                PlayerSpawn.RoomID = Room.RoomID;
            }
            // Edge scrolls get the room's size in tiles, not in cells.
            foreach (var edgeScroll in edgeScrolls)
            {
                edgeScroll.Width = width;
                edgeScroll.Height = height;
                edgeScroll.RoomID = Room.RoomID;
            }
            return Room;
        }

        /// <summary>
        /// Always creates four fixed groups: monster door, two always-locked groups starting off,
        /// and an always-open group starting on. Triggers sharing an ID share one group, and a
        /// trigger whose ID equals a fixed constant joins that fixed group. A new group starts on
        /// only if an unlocked-trigger record matches this zone name, floor index, room X and Y,
        /// and group ID.
        /// </summary>
        private void CreateTriggers(RoomSetupData roomData, List<Interfaces.ITriggerUnlocked> listOfUnlockedTriggers)
        {
            var groups = new Dictionary<int, TriggerGroup>();
            var monsterTriggerGroup = new TriggerGroup(Constants.Triggers.MonsterDoor, false, false);
            groups[monsterTriggerGroup.GroupID] = monsterTriggerGroup;
            groups[Constants.Triggers.AlwaysLocked] = new TriggerGroup(Constants.Triggers.AlwaysLocked, false, false);
            groups[Constants.Triggers.AlwaysLockedAlt] = new TriggerGroup(Constants.Triggers.AlwaysLockedAlt, false, false);
            groups[Constants.Triggers.AlwaysOpen] = new TriggerGroup(Constants.Triggers.AlwaysOpen, true, false);

            // Create new groups as needed
            foreach (var trigger in triggers)
            {
                TriggerGroup triggerGroup;
                if (groups.ContainsKey(trigger.ID))
                {
                    triggerGroup = groups[trigger.ID];
                }
                else
                {
                    var initialValue = false;
                    foreach (var unlockedTrigger in listOfUnlockedTriggers)
                    {
                        if (floorFactory.ZoneFactory.Name == unlockedTrigger.ZoneID && floorFactory.Index == unlockedTrigger.FloorIndex &&
                            roomData.Index.X == unlockedTrigger.RoomX && roomData.Index.Y == unlockedTrigger.RoomY && trigger.ID == unlockedTrigger.GroupID)
                        {
                            initialValue = true;
                            break;
                        }
                    }

                    // The third argument is false for every group made here; bombable door groups
                    // in LinkDoorToTriggerGroup pass true.
                    triggerGroup = new TriggerGroup(trigger.ID, initialValue, false);
                    groups[triggerGroup.GroupID] = triggerGroup;
                }

                trigger.Trigger = new Implementations.Trigger(triggerGroup);
            }

            // Collect the groups from the dictionary
            triggerGroups = new List<Interfaces.ITriggerGroup>(groups.Count);
            foreach (var triggerGroup in groups.Values)
            {
                // Every group, including fixed groups no trigger uses, is stamped with the room
                // data's ID and published on roomData.
                triggerGroup.RoomID = roomData.ID;
                triggerGroups.Add(triggerGroup);
            }
            roomData.TriggerGroups = triggerGroups;

            // Check if all door triggers should be on which means the room should ignore enemies.
            foreach (var unlockedTrigger in listOfUnlockedTriggers)
            {
                if (unlockedTrigger.GroupID == monsterTriggerGroup.GroupID &&
                    floorFactory.ZoneFactory.Name == unlockedTrigger.ZoneID && floorFactory.Index == unlockedTrigger.FloorIndex &&
                    roomData.Index.X == unlockedTrigger.RoomX && roomData.Index.Y == unlockedTrigger.RoomY)
                {
                    monsterTriggerGroup.IsAllTriggersOn = true;
                    break;
                }
            }
            roomData.MonsterTriggerGroup = monsterTriggerGroup;
        }

        /// <summary>
        /// Runs after CreateTriggers, so a group linked here ends with IsAllTriggersOn false even
        /// when CreateTriggers set it from saved unlocks. A gate with TriggerID 0 matches the
        /// monster door group, and any gate matches a group with its own ID. The loop does not stop
        /// at a match, so the last matching group in triggerGroups is kept.
        /// </summary>
        private void LinkGatesToTriggers()
        {
            foreach (var gate in gates)
            {
                foreach (TriggerGroup triggerGroup in triggerGroups)
                {
                    if ((triggerGroup.GroupID == Constants.Triggers.MonsterDoor && gate.TriggerID == 0) || triggerGroup.GroupID == gate.TriggerID)
                    {
                        gate.TriggerGroup = triggerGroup;
                        triggerGroup.HaveLinkedGates = true;
                        triggerGroup.IsAllTriggersOn = false;
                    }
                }

                if (gate.TriggerGroup == null)
                {
                    Point roomIndex = Utility.Position.ToRoomIndex(gate.TilePosition);
                    string roomName = GetRoomCoordinateName(roomIndex);
                    // Subtracting the origin tile of the gate's room gives the gate's tile
                    // position inside that room, as shown in the message.
                    Point gateTilePosInRoom = gate.TilePosition - Utility.Position.ToTilePositionFromRoom(roomIndex);
                    UnityEngine.Debug.LogError(
                        string.Format("The gate at {0} in room {1}({2}) at floor {3} could not find a trigger group.",
                        gateTilePosInRoom, roomName, roomIndex, floorFactory.Name));
                }
            }
        }

        /// <summary>
        /// Runs after LinkGatesToTriggers, so a group linked to both a gate and an event ends with
        /// HaveLinkedGates false. As with gates, the last matching group is kept.
        /// </summary>
        private void LinkEventsToTriggers()
        {
            foreach (var triggeredEvent in events)
            {
                foreach (TriggerGroup triggerGroup in triggerGroups)
                {
                    if (triggerGroup.GroupID == triggeredEvent.TriggerID)
                    {
                        triggeredEvent.TriggerGroup = triggerGroup;
                        triggerGroup.HaveLinkedGates = false;
                        triggerGroup.IsAllTriggersOn = false;
                    }
                }

                if (triggeredEvent.TriggerGroup == null)
                {
                    Point roomIndex = Utility.Position.ToRoomIndex(triggeredEvent.TilePosition);
                    string roomName = GetRoomCoordinateName(roomIndex);
                    Point eventTilePosInRoom = triggeredEvent.TilePosition - Utility.Position.ToTilePositionFromRoom(roomIndex);
                    UnityEngine.Debug.LogError(
                        string.Format("The triggered event at {0} in room {1}({2}) at floor {3} could not find a trigger group.",
                        eventTilePosInRoom, roomName, roomIndex, floorFactory.Name));
                }
            }
        }

        /// <summary>
        /// Needs CreateRoom on this factory, for door.RoomID and triggerGroups, and CreateObjects
        /// on each neighbor. Only doors with no Target are paired; a candidate must sit in a
        /// neighbor cell on the door's side, face the opposite way and line up on Y for Left and
        /// Right doors or on X for Up and Down doors. Pairing sets both ends, so the neighbor's
        /// matching door is skipped on its own turn. For example, a Right door at tile Y 7 pairs
        /// with a Left door at tile Y 7 in the cell to its right.
        /// </summary>
        public void LinkRoomDoorsAndTrees(RoomFactory[,] rooms, List<Interfaces.ITriggerUnlocked> listOfUnlockedTriggers)
        {
            DoorsLinked = true;
            foreach (var door in doors)
            {
                LinkDoorToTriggerGroup(door, listOfUnlockedTriggers);

                if (door.Target == null)
                {
                    Direction neighborDoorDirection = Utility.Position.FlipDirection(door.Direction);
                    var neighborPositions = GetNeighborPositions(door.Direction);

                    foreach (var neighborIndex in neighborPositions)
                    {
                        var target = rooms[neighborIndex.X, neighborIndex.Y];

                        if (target == null)
                        {
                            UnityEngine.Debug.LogWarning(string.Format("Target room at {0} on floor {1} is null.", neighborIndex, floorFactory.Name));
                            continue;
                        }

                        foreach (var targetDoor in target.doors)
                        {
                            if (targetDoor.Direction == neighborDoorDirection)
                            {
                                if (door.Direction == Direction.Left || door.Direction == Direction.Right)
                                {
                                    if (door.TilePosition.Y == targetDoor.TilePosition.Y)
                                    {
                                        // No break follows a match, so if several doors line up,
                                        // the last one checked becomes the target.
                                        door.Target = targetDoor;
                                        targetDoor.Target = door;
                                    }
                                }
                                else
                                {
                                    if (door.TilePosition.X == targetDoor.TilePosition.X)
                                    {
                                        door.Target = targetDoor;
                                        targetDoor.Target = door;
                                    }
                                }
                            }
                        }
                    }

                    if (door.Target == null)
                    {
                        Point roomIndex = Utility.Position.ToRoomIndex(door.TilePosition);
                        string roomName = GetRoomCoordinateName(roomIndex);
                        Point doorTilePosInRoom = door.TilePosition - Utility.Position.ToTilePositionFromRoom(roomIndex);
                        UnityEngine.Debug.LogError(
                            string.Format("The door at {0} in room {1}({2}) at floor {3} does not have a linked door.",
                            doorTilePosInRoom, roomName, roomIndex, floorFactory.Name));
                    }
                }
            }

            // Zone doors are never paired with a neighbor door here; they only get a trigger
            // group.
            foreach (var zoneDoor in ZoneDoors)
            {
                LinkDoorToTriggerGroup(zoneDoor, listOfUnlockedTriggers);
            }

            LinkEdgeScroll(rooms);
            LinkTrees(rooms);
        }

        /// <summary>
        /// A bombable door gets a new group with the current nextBombableID, which then drops by
        /// one; if the first bombable door gets ID B, the second gets B-1. The unlock check
        /// compares the ID before the decrement, which is the ID the group receives, and reads the
        /// room index through door.RoomID, which CreateRoom sets. The search below runs for every
        /// door, so a group in triggerGroups with the door's TriggerID takes the place of one set
        /// above.
        /// </summary>
        private void LinkDoorToTriggerGroup(RoomObjects.Door door, List<Interfaces.ITriggerUnlocked> listOfUnlockedTriggers)
        {
            if (door.TriggerID == Constants.Triggers.BombableDoor)
            {
                bool initialValue = false;
                foreach (var unlockedTrigger in listOfUnlockedTriggers)
                {
                    if (floorFactory.ZoneFactory.Name == unlockedTrigger.ZoneID && floorFactory.Index == unlockedTrigger.FloorIndex &&
                        door.RoomID.Data.Index.X == unlockedTrigger.RoomX && door.RoomID.Data.Index.Y == unlockedTrigger.RoomY && nextBombableID == unlockedTrigger.GroupID)
                    {
                        initialValue = true;
                        break;
                    }
                }

                door.TriggerGroup = new TriggerGroup(nextBombableID--, initialValue, true);
            }

            foreach (var triggerGroup in triggerGroups)
            {
                if (triggerGroup.GroupID == door.TriggerID)
                {
                    door.TriggerGroup = triggerGroup;
                    break;
                }
            }

            // A door with no group from either step leaves TriggerGroup null and logs an error.
            if (door.TriggerGroup == null)
            {
                var roomIndex = Utility.Position.ToRoomIndex(door.TilePosition);
                string roomName = GetRoomCoordinateName(roomIndex);
                Point doorTilePosInRoom = door.TilePosition - Utility.Position.ToTilePositionFromRoom(roomIndex);
                UnityEngine.Debug.LogError(
                    string.Format("The door at {0} in room {1}({2}) at floor {3} could not find a trigger group.",
                    doorTilePosInRoom, roomName, roomIndex, floorFactory.Name));
            }
        }

        /// <summary>
        /// An enabled room pairs each unpaired edge scroll with the opposite edge scroll of the
        /// first enabled neighbor cell inside the grid on that side, and sets both ends. A disabled
        /// room tries no pairing, and neighbors skip it, so all of its edge scrolls are removed. An
        /// edge scroll whose side borders only grid edges or disabled rooms is removed as well.
        /// </summary>
        private void LinkEdgeScroll(RoomFactory[,] rooms)
        {
            for (var i = 0; i < edgeScrolls.Length; i++)
            {
                if (edgeScrolls[i].Target == null && Enabled)
                {
                    var direction = (Direction)i;
                    var neighborDirectionFlip = Utility.Position.FlipDirection(direction);
                    var neighborPositions = GetNeighborPositions(direction);
                    foreach (var neighborIndex in neighborPositions)
                    {
                        if (neighborIndex.X < 0 || neighborIndex.X >= rooms.GetLength(0) || neighborIndex.Y < 0 || neighborIndex.Y >= rooms.GetLength(1))
                        {
                            continue;
                        }

                        var target = rooms[neighborIndex.X, neighborIndex.Y];

                        if (target.Enabled)
                        {
                            RoomObjects.EdgeScroll targetEdgeScroll = target.edgeScrolls[(int)neighborDirectionFlip];
                            edgeScrolls[i].Target = targetEdgeScroll;
                            targetEdgeScroll.Target = edgeScrolls[i];
                            break;
                        }
                    }
                }
            }

            // Remove all edge scrolls that don't have a target.
            for (var i = 0; i < edgeScrolls.Length; i++)
            {
                if (edgeScrolls[i].Target == null)
                {
                    staticObjects.Remove(edgeScrolls[i]);
                }
            }
        }

        /// <summary>
        /// Adds to this room's objects the trees of nearby rooms that stand inside this room's tile
        /// rectangle widened by 3 tiles on the left, 2 on the right and 4 below; the top edge is
        /// not widened and the bottom-right corner is exclusive. Five neighbor sets are checked:
        /// left, below-left diagonal, below, below-right diagonal and right. Such a tree then sits
        /// in the object lists of both rooms.
        /// </summary>
        private void LinkTrees(RoomFactory[,] rooms)
        {
            var scanned = new List<RoomFactory>();

            var roomSize = GetSize();
            var topLeft = Utility.Position.ToTilePositionFromRoom(RoomIndex);
            var bottomRight = Utility.Position.ToTilePositionFromRoom(RoomIndex + roomSize);
            topLeft -= new Point(3, 0);
            bottomRight += new Point(2, 4);

            for (int direction = 0; direction < 5; direction++)
            {
                Point[] neighbors;
                switch (direction)
                {
                    case 0: neighbors = GetNeighborPositions(Direction.Left); break;
                    // Case 1 is the cell diagonally below-left of the room, and case 3 is the cell
                    // diagonally below-right.
                    case 1: neighbors = new[] { RoomIndex + new Point(-1, roomSize.Y) }; break;
                    case 2: neighbors = GetNeighborPositions(Direction.Down); break;
                    case 3: neighbors = new[] { RoomIndex + roomSize }; break;
                    default: neighbors = GetNeighborPositions(Direction.Right); break;
                }
                foreach (var neighborIndex in neighbors)
                {
                    if (neighborIndex.X < 0 || neighborIndex.X >= rooms.GetLength(0) || neighborIndex.Y < 0 || neighborIndex.Y >= rooms.GetLength(1))
                    {
                        continue;
                    }

                    var target = rooms[neighborIndex.X, neighborIndex.Y];
                    // A factory reached through more than one checked cell is scanned once, so its
                    // trees are not added twice.
                    if (!scanned.Contains(target))
                    {
                        foreach (var tree in target.trees)
                        {
                            if (tree.TilePosition.X >= topLeft.X && tree.TilePosition.X < bottomRight.X && tree.TilePosition.Y >= topLeft.Y && tree.TilePosition.Y < bottomRight.Y)
                            {
                                staticObjects.Add(tree);
                            }
                        }
                        scanned.Add(target);
                    }
                }
            }
        }

        /// <summary>
        /// Must run after LinkRoomDoorsAndTrees has paired every door on the floor, since it casts
        /// each door's Target and both doors' trigger groups. Each door connects its group to its
        /// target's group. IsAllTriggersOn is copied one way per call, from this door's group to
        /// the target's, and the other room's call copies it back.
        /// </summary>
        public void LinkTriggerGroups()
        {
            TriggersLinked = true;
            foreach (var door in doors)
            {
                var targetDoor = (RoomObjects.Door)door.Target;
                ((Implementations.TriggerGroup)door.TriggerGroup).AddConnectedGroup(((Implementations.TriggerGroup)targetDoor.TriggerGroup));
                if (((Implementations.TriggerGroup)door.TriggerGroup).IsAllTriggersOn)
                {
                    ((Implementations.TriggerGroup)targetDoor.TriggerGroup).IsAllTriggersOn = true;
                }
            }
        }

        /// <summary>
        /// Returns the room's size in cells, for example (2,1) for a 2x1 room.
        /// </summary>
        private Point GetSize()
        {
            int width, height;
            GetSize(out width, out height);
            return new Point(width, height);
        }

        private void GetSize(out int width, out int height)
        {
            switch (Size)
            {
                // 1x1 and any size not listed fall through to the width 1 and height 1 below.
                case RoomSize.Size1x1:
                    break;
                case RoomSize.Size2x1:
                    width = 2;
                    height = 1;
                    return;
                case RoomSize.Size1x2:
                    width = 1;
                    height = 2;
                    return;
                case RoomSize.Size2x2:
                    width = 2;
                    height = 2;
                    return;
            }
            width = 1;
            height = 1;
        }
    }
}
