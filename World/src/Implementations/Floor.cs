/*
 * Builds a floor's map grid from its rooms' raw tile objects and keeps the rooms that make up the
 * floor. The constructor points every non-null room back at this floor, then fills MapTiles and
 * RoomFillValue from the same FloorFactory. Map building runs in a fixed order: per-tile images
 * via TileTypeToImageInt, whole-room overrides from RoomInfo fill settings, links between door
 * tiles across empty cells, and finally opening doors whose triggers the profile reports as
 * unlocked. The transition methods are empty, so a floor takes no part in room enter and exit
 * animations.
 */
using System;
using System.Linq;
using World.Interfaces;
using World.Factories;
using World.Construction;
using World.Settings;
using UnityEngine;

namespace World.Implementations {
    public class Floor : IFloor {
        /// <summary>
        /// Grid of rooms indexed [x, y]; null entries are allowed and are skipped when back-linking
        /// rooms to this floor.
        /// </summary>
        Room[,] rooms;

        /// <summary>
        /// Per-room fill setting taken from each RoomFactory.Fill, indexed by room x and y on a
        /// fixed 9 by 9 grid.
        /// </summary>
        public int[,] RoomFillValue { get; private set; }

        /// <summary>
        /// Returns the room at the given grid position, or null where no room exists; indices
        /// outside the array throw.
        /// </summary>
        public Room this[int x, int y] {
            get { return rooms[x, y]; }
        }

        internal Floor(Room[,] rooms, int floorIndex, int tilesetIndex, FloorFactory floorFactory, IProfile profile) {
            this.rooms = rooms;

            // Index must be set before CreateMapTiles runs, since stair images depend on whether
            // this is floor 0.
            Index = floorIndex;
            TilesetIndex = tilesetIndex;

            foreach (Room r in rooms) {
                if (r != null) {
                    r.Floor = this;
                }
            }

            // Both builders enumerate the same factory's rooms; CreateMapTiles reads Index set
            // above.
            CreateMapTiles(floorFactory, profile);
            CreateRoomFill(floorFactory);
        }








        /// <summary>
        /// Maps one raw tile to a map image number, with -1 meaning the tile draws nothing;
        /// CreateMapTiles casts any other result to MapTile. The floor index and zone name select
        /// among variants for stairs and zone doors.
        /// </summary>
        public static int TileTypeToImageInt(FileTile tile, int floor, string zoneName) {
            switch (tile.Type) {
                case ObjectType.Wall:
                    // Wall images 0 to 12 pass through unchanged except 1 to 4, which are
                    // rearranged; 13 to 16 and 17 to 20 reuse those four, e.g. image 15 gives 2
                    // and image 3 gives 1. Unknown values fall back to 0.
                    switch (tile.Variables["image"].IntValue) {
                        case 0: return 0;
                        case 1: return 3;
                        case 2: return 4;
                        case 3: return 1;
                        case 4: return 2;
                        case 5: return 5;
                        case 6: return 6;
                        case 7: return 7;
                        case 8: return 8;
                        case 9: return 9;
                        case 10: return 10;
                        case 11: return 11;
                        case 12: return 12;

                        case 13: return 1;
                        case 14: return 3;
                        case 15: return 2;
                        case 16: return 4;

                        case 17: return 1;
                        case 18: return 3;
                        case 19: return 2;
                        case 20: return 4;

                        // Values 21 to 33 all collapse to 65, the same value CreateMapTiles writes
                        // for rooms whose fill is 2.
                        case 21: case 22: case 23: case 24: case 25:
                        case 26: case 27: case 28: case 29: case 30:
                        case 31: case 32: case 33:
                            return 65;

                        default: return 0;
                    }
                case ObjectType.Stair:
                    // Floor 0 gets its own stair image; every other floor shares 63.
                    if (floor == 0) return 62;
                    else return 63;
                case ObjectType.Door:
                case ObjectType.EdgeScroll:
                    {
                        // Facing 1 or 3 picks one pair of images and every other facing the other
                        // pair; within each pair, trigger 1 or 2 picks the alternate image, e.g.
                        // facing 3 with trigger 2 gives 55.
                        int facing = tile.Variables["facing"].IntValue;
                        if (facing == 1 || facing == 3) {
                            switch (tile.Variables["trigger"].IntValue) {
                                default:
                                    return 53;
                                case 1: case 2:
                                    return 55;
                            }
                        }
                        else {
                            switch (tile.Variables["trigger"].IntValue) {
                                default:
                                    return 52;
                                case 1: case 2:
                                    return 54;
                            }
                        }
                    }
                case ObjectType.Block:
                case ObjectType.IceBlock:
                case ObjectType.PushBlock:
                    return 58;
                case ObjectType.Gate:
                case ObjectType.Tree:
                case ObjectType.Bomb:
                case ObjectType.BombBlock:
                case ObjectType.Sign:
                case ObjectType.Mirror:
                    // These types draw nothing on the map.
                    return -1;
                case ObjectType.SpikeFloor:
                    return 59;
                case ObjectType.Sand:
                    return 60;
                case ObjectType.Chest:
                    // Prize 1 or 2 picks a separate chest image.
                    if (tile.Variables["prize"].IntValue == 1 || tile.Variables["prize"].IntValue == 2) return 68;
                    return 61;
                case ObjectType.ZoneDoor:
                    // The Contains checks run in this order, so a zone name containing MAINPATH
                    // never reaches the SWAMP, EASTERN or WESTERN branches.
                    if (zoneName.Contains("MAINPATH")) {
                        return -1;
                    }
                    else if (zoneName.Contains("SWAMP")) {
                        // Inside these three regions only a door leading to the matching hidden
                        // zone is drawn, with an image chosen by the room coordinates it targets;
                        // doors to any other zone draw nothing.
                        if (tile.Variables["zone"].StringValue == "hiddenswamp") {
                            if (tile.Variables["roomx"].IntValue == 1 && tile.Variables["roomy"].IntValue == 3) return 69;
                            if (tile.Variables["roomx"].IntValue == 3 && tile.Variables["roomy"].IntValue == 4) return 70;
                            if (tile.Variables["roomx"].IntValue == 5 && tile.Variables["roomy"].IntValue == 3) return 71;
                            if (tile.Variables["roomx"].IntValue == 5 && tile.Variables["roomy"].IntValue == 5) return 72;
                            if (tile.Variables["roomx"].IntValue == 7 && tile.Variables["roomy"].IntValue == 5) return 73;
                        }
                        else return -1;
                    }
                    else if (zoneName.Contains("EASTERN")) {
                        if (tile.Variables["zone"].StringValue == "hiddeneast") {
                            if (tile.Variables["roomx"].IntValue == 2 && tile.Variables["roomy"].IntValue == 4) return 78;
                            if (tile.Variables["roomx"].IntValue == 3 && tile.Variables["roomy"].IntValue == 5) return 77;
                            if (tile.Variables["roomx"].IntValue == 4 && tile.Variables["roomy"].IntValue == 5) return 76;
                            if (tile.Variables["roomx"].IntValue == 5 && tile.Variables["roomy"].IntValue == 3) return 75;
                            if (tile.Variables["roomx"].IntValue == 7 && tile.Variables["roomy"].IntValue == 4) return 74;
                        }
                        else return -1;
                    }
                    else if (zoneName.Contains("WESTERN")) {
                        if (tile.Variables["zone"].StringValue == "hiddenwest") {
                            if (tile.Variables["roomx"].IntValue == 2 && tile.Variables["roomy"].IntValue == 4) return 79;
                            if (tile.Variables["roomx"].IntValue == 2 && tile.Variables["roomy"].IntValue == 5) return 80;
                            if (tile.Variables["roomx"].IntValue == 4 && tile.Variables["roomy"].IntValue == 5) return 81;
                            if (tile.Variables["roomx"].IntValue == 5 && tile.Variables["roomy"].IntValue == 6) return 82;
                            if (tile.Variables["roomx"].IntValue == 6 && tile.Variables["roomy"].IntValue == 5) return 83;
                        }
                        else return -1;
                    }
                    else {
                        // Zone names matching none of the checks above choose by direction: 2 or 4
                        // give 52, anything else 53.
                        switch (tile.Variables["direction"].IntValue) {
                            default:
                                return 53;
                            case 2: case 4:
                                return 52;
                        }
                    }
                    // Reached only when a hidden-zone door names a room not listed above; the
                    // message carries that room as XxY, e.g. 4x4.
                    throw new Exception(tile.Variables["roomx"].IntValue + "x" + tile.Variables["roomy"].IntValue);
                case ObjectType.Warp:
                    return 64;
            }
            // Any type not listed, including RoomInfo, draws nothing.
            return -1;
        }





        /// <summary>
        /// Records each room factory's Fill at its room index; positions with no factory stay 0, a
        /// repeated index keeps the last value, and an index above 8 throws.
        /// </summary>
        private void CreateRoomFill(FloorFactory floorFactory) {
            RoomFillValue = new int[9, 9];

            foreach (RoomFactory roomFactory in floorFactory) {
                this.RoomFillValue[roomFactory.RoomIndex.X, roomFactory.RoomIndex.Y] = roomFactory.Fill;
            }
        }

        /// <summary>
        /// Fills MapTiles in passes that must run in this order, since each later pass reads what
        /// earlier ones wrote.
        /// </summary>
        private void CreateMapTiles(FloorFactory floorFactory, IProfile profile) {
            // Grid is 153 by 117 tiles indexed [x, y]; every cell starts as MapTile.Null so later
            // passes can treat Null as empty.
            MapTiles = new MapTile[153, 117];
            for (int y = 0; y < 117; y++) {
                for (int x = 0; x < 153; x++) {
                    MapTiles[x, y] = MapTile.Null;
                }
            }

            foreach (RoomFactory roomFactory in floorFactory) {
                foreach (FileTile tile in roomFactory.RawObjects) {
                    int image = TileTypeToImageInt(tile, Index, floorFactory.ZoneFactory.Name);
                    if (image != -1) {
                        // Tile coordinates shift right by one and flip vertically, e.g. a tile at
                        // (10, 20) lands at [11, 97].
                        MapTiles[tile.X + 1, 117 - tile.Y] = (MapTile)image;
                    }
                }
            }


            int roomY;
            int roomX;
            bool filled;
            // Per room, only the first RoomInfo tile with fill 0, 1 or 2 is acted on; other fill
            // values move on to the next RoomInfo tile.
            foreach (RoomFactory roomFactory in floorFactory) {
                foreach (FileTile tile in roomFactory.RawObjects) {
                    if (tile.Type == ObjectType.RoomInfo) {
                        int fill = tile.Variables["fill"].IntValue;
                        if (fill == 1 || fill == 2) {
                            // Fill 2 paints the whole room block with 65 and fill 1 sets it to 0,
                            // overwriting any per-tile images from the first pass.
                            filled = fill == 2;

                            // The room block is offset by one room on both axes, so room (0, 0)
                            // covers tiles from NumTilesInRoomX and NumTilesInRoomY up to twice
                            // those values, then takes the same +1 shift and vertical flip as the
                            // first pass.
                            for (roomY = ((roomFactory.RoomIndex.Y + 1) * Core.Constants.NumTilesInRoomY);
                                roomY < (roomFactory.RoomIndex.Y + 2) * Core.Constants.NumTilesInRoomY;
                                roomY++) {
                                for (roomX = ((roomFactory.RoomIndex.X + 1) * Core.Constants.NumTilesInRoomX);
                                    roomX < (roomFactory.RoomIndex.X + 2) * Core.Constants.NumTilesInRoomX;
                                    roomX++) {
                                    MapTiles[roomX + 1, 117 - roomY] = (MapTile)(filled ? 65 : 0);
                                }
                            }
                        }
                        else if (fill != 0) {
                            continue;
                        }
                        // Ends the scan of this room's tiles once a fill of 0, 1 or 2 has been
                        // handled.
                        break;
                    }
                }
            }

            //Connect doors
            {
                int y, x;
                int direction;
                // Each door or locked door tile is joined to the next non-empty tile by a run of
                // connection tiles, on the side with an empty neighbour, checking above before
                // below and left before right.
                for (y = 0; y < 117; y++) {
                    for (x = 0; x < 153; x++) {
                        //Vertical door
                        if (MapTiles[x, y] == MapTile.DoorVertical
                            || MapTiles[x, y] == MapTile.LockedDoorVertical) {

                            direction = 0;
                            if (MapTiles[x, y - 1] == MapTile.Null) direction = -1;
                            else if (MapTiles[x, y + 1] == MapTile.Null) direction = 1;

                            if (direction != 0) {
                                int yy = y;
                                // Walks outward until the first non-Null tile, which is left
                                // unchanged; e.g. a door at y 40 with Null at 39 and 38 and a wall
                                // at 37 fills 39 and 38.
                                while (MapTiles[x, yy += direction] == MapTile.Null) {
                                    MapTiles[x, yy] = MapTile.DoorConnectionVertical;
                                }
                            }
                        }
                        //Horizontal door
                        else if (MapTiles[x, y] == MapTile.DoorHorizontal
                            || MapTiles[x, y] == MapTile.LockedDoorHorizontal) {

                            direction = 0;
                            if (MapTiles[x - 1, y] == MapTile.Null) direction = -1;
                            else if (MapTiles[x + 1, y] == MapTile.Null) direction = 1;

                            if (direction != 0) {
                                int xx = x;
                                while (MapTiles[xx += direction, y] == MapTile.Null) {
                                    MapTiles[xx, y] = MapTile.DoorConnectionHorizontal;
                                }
                            }
                        }
                    }
                }

                // Opens doors whose trigger the profile reports as unlocked, along with the door
                // tile at the far end of their connection run.
                int endX, endY;
                int triggerTag;
                int trigger;
                bool down;
                bool right;
                foreach (RoomFactory roomFactory in floorFactory) {
                    foreach (FileTile tile in roomFactory.RawObjects) {
                        if (tile.Type == ObjectType.Door) {
                            trigger = tile.Variables["trigger"].IntValue;
                            // Trigger 2 is checked under tag -2 regardless of the tile's own tag.
                            if (trigger == 2) triggerTag = -2;
                            else triggerTag = tile.Variables["tag"].IntValue;

                            if (profile.IsTriggerUnlocked(triggerTag, floorFactory.ZoneFactory.Name,
                                floorFactory.Index,
                                roomFactory.RoomIndex.X, roomFactory.RoomIndex.Y)) {

                                // Same coordinate mapping as the first pass, so this reads the
                                // image drawn for this door.
                                x = tile.X+1;
                                y = 117-tile.Y;
                                switch (MapTiles[x, y]) {
                                    case MapTile.DoorHorizontal:
                                    case MapTile.DoorVertical:
                                        // Already open; nothing to change.
                                        break;
                                    case MapTile.LockedDoorHorizontal:
                                    case MapTile.BombDoorHorizontal:
                                        MapTiles[x, y] = MapTile.DoorHorizontal;

                                        // The run is taken to go right if the right neighbour is a
                                        // connection tile, otherwise left; the first tile found
                                        // past the connection tiles becomes an open door.
                                        right = MapTiles[x + 1, y] == MapTile.DoorConnectionHorizontal;
                                        if (right) {
                                            endX = x + 1;
                                            while (MapTiles[++endX, y] == MapTile.DoorConnectionHorizontal) { }
                                            MapTiles[endX, y] = MapTile.DoorHorizontal;
                                        }
                                        else {
                                            endX = x - 1;
                                            while (MapTiles[--endX, y] == MapTile.DoorConnectionHorizontal) { }
                                            MapTiles[endX, y] = MapTile.DoorHorizontal;
                                        }
                                        break;
                                    case MapTile.LockedDoorVertical:
                                    case MapTile.BombDoorVertical:
                                        MapTiles[x, y] = MapTile.DoorVertical;

                                        // Vertical counterpart: downward if the tile below is a
                                        // connection tile, otherwise upward.
                                        down = MapTiles[x, y + 1] == MapTile.DoorConnectionVertical;
                                        if (down) {
                                            endY = y + 1;
                                            while (MapTiles[x, ++endY] == MapTile.DoorConnectionVertical) { }
                                            MapTiles[x, endY] = MapTile.DoorVertical;
                                        }
                                        else {
                                            endY = y - 1;
                                            while (MapTiles[x, --endY] == MapTile.DoorConnectionVertical) { }
                                            MapTiles[x, endY] = MapTile.DoorVertical;
                                        }
                                        break;
                                    default:
                                        // An unlocked door whose map tile holds some other image
                                        // is only logged and left as is.
                                        Debug.Log(string.Format("Maptile at: {0},{1} is not a door. It's a: {2}", x,y,MapTiles[x,y]));
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        public int Index { get; private set; }
        public int TilesetIndex { get; private set; }
        public Room[,] Rooms {
            get { return rooms; }
        }
        public IRoom ActiveRoom {
            get;
            private set;
        }

        /// <summary>
        /// Assigned from within the assembly after construction; the constructor leaves it null.
        /// </summary>
        public IZone Zone { get; internal set; }

        /// <summary>
        /// Filled once by CreateMapTiles during construction; the getter returns the array itself,
        /// so writes through it change this floor's map.
        /// </summary>
        public MapTile[,] MapTiles { get; private set; }


        /// <summary>
        /// Floors do nothing during room transitions.
        /// </summary>
        public void EnterTransitionBegin() {}
        public void EnterTransitionTick(float f) {}
        public void EnterTransitionEnd() {}

        public void ExitTransitionBegin() {}
        public void ExitTransitionTick(float f) {}
        public void ExitTransitionEnd() {}

        
    }
}
