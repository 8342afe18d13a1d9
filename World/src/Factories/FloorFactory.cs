/*
 * Builds one floor from a level text file. The parsed tiles become a grid of room factories, and
 * each tile goes to the room that contains it. Objects, rooms, door links and trigger links are
 * then made in that order and wrapped in a Floor. A room larger than one cell shares one factory
 * across all its cells, so later passes check the factory's done flags to act only once.
 * LinkStairs runs afterwards across floors and needs Build done on this floor and on its
 * neighbouring floors.
 */
using UnityEngine;
using Core;
using Utility = Core.Utility;

using World.Construction;
using World.Implementations;
using World.Implementations.RoomObjects;
using World.Interfaces;
using World.Settings;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace World.Factories {
	/// <summary>
	/// A class to build a floor from a text file.
	/// </summary>
	internal class FloorFactory : IEnumerable<RoomFactory> {
		#region Properties
		public int Index {get;private set;}
		public string Name {get;private set;}
		public IFloor PlayerSpawn {get;private set;}

		public ZoneFactory ZoneFactory {get;private set;}

		public RoomFactory this[Point roomIndex] {
			get {
				return roomFactories[roomIndex.X, roomIndex.Y];
			}
		}
		#endregion

		internal FloorFactory( WorldFactory worldFactory, ZoneFactory zoneFactory,
		Parser levelParser, PrefabList prefabList, WallShadowMap wallShadowMap, InternalCustomTextAsset floorFile,
		int index ) {
			WorldFactory = worldFactory;
			ZoneFactory = zoneFactory;
			
			this.levelParser = levelParser;
			this.prefabList = prefabList;
			this.wallShadowMap = wallShadowMap;
			this.floorFile = floorFile;
			Index = index;
		}

		public WorldFactory WorldFactory;

		#region Private fields
		private Parser levelParser;
		private PrefabList prefabList;
		private WallShadowMap wallShadowMap;
		private InternalCustomTextAsset floorFile;

		/// <summary>
		/// Set from the "tileset" variable of a Sabot tile outside the room grid; it stays 0 when
		/// there is none.
		/// </summary>
		int tilesetIndex;
		
		/// <summary>
		/// A 2-dimensional array of room factories that is to be populated from the level file.
		/// </summary>
		private RoomFactory[,] roomFactories;

		private int roomHorizontalCount;
		private int roomVerticalCount;
		#endregion

		/// <summary>
		/// Get the floor from the file.
		/// </summary>
		/// <param name="listOfUnlockedTriggers">A list of triggers that are to be unlocked.</param>
		/// <param name="profile">The profile.</param>
		/// <returns>The new floor.</returns>
		internal Floor Build( List<ITriggerUnlocked> listOfUnlockedTriggers, IProfile profile) {
			
			// The room prefab item itself must implement IRoom, and this is checked before any
			// parsing.
			var roomPrefab = prefabList[ObjectType.Room];
			if ( !(roomPrefab is IRoom) ) {
				throw new ArgumentException( "The room prefab does not implement the IRoom interface." );
			}

			levelParser.LoadWorld( floorFile.text );
			roomHorizontalCount = levelParser.RoomHorizontalCount;
			roomVerticalCount = levelParser.RoomVerticalCount;
			roomFactories = new RoomFactory[roomHorizontalCount, roomVerticalCount];

			Name = floorFile.name;

			// Rooms must exist first, because AddObjectsToRooms calls into the factory at each
			// in-range cell without a null check.
			CreateEmptyRooms( levelParser.FileTiles );

			// Associate all objects with their respective rooms.
			AddObjectsToRooms( levelParser.FileTiles );
			CreateObjects( prefabList );

			//Instantiate each room.
			var rooms = CreateRooms( roomPrefab, listOfUnlockedTriggers );

			return new Floor( rooms, Index, tilesetIndex, this, profile );
		}

		internal void CreateEmptyRooms( List<FileTile> levelObjects ) {
			// Grab the room information.
			foreach (FileTile tile in levelObjects) {
				if (tile.Type == ObjectType.RoomInfo) {
					Point index = Utility.Position.ToRoomIndex( tile.Position );
					if ( ! IsValidRoomIndex( index ) )
						continue;
					// The first RoomInfo tile for a cell wins; later ones for a filled cell,
					// including cells covered by a larger room, are ignored.
					if (roomFactories[index.X, index.Y] == null) {
						var roomFactory = new RoomFactory( tile, index, this );
						roomFactories[index.X, index.Y] = roomFactory;

						// A larger room stores its factory in every cell it covers, so a 2x2 room
						// at (3,1) also fills (4,1), (3,2) and (4,2). These extra cells are not
						// range checked, so such a room must not start on the last column or row.
						switch (roomFactory.Size) {
							case RoomSize.Size2x1:
								roomFactories[index.X + 1, index.Y] = roomFactory;
								break;
							case RoomSize.Size1x2:
								roomFactories[index.X, index.Y + 1] = roomFactory;
								break;
							case RoomSize.Size2x2:
								roomFactories[index.X + 1, index.Y] = roomFactory;
								roomFactories[index.X, index.Y + 1] = roomFactory;
								roomFactories[index.X + 1, index.Y + 1] = roomFactory;
								break;
						}
					}
				}
			}
		}

		internal void AddObjectsToRooms( List<FileTile> objects ) {
			foreach (FileTile obj in objects) {
				Point index = Utility.Position.ToRoomIndex( obj.Position );
				// Tiles outside the grid belong to no room; only a Sabot among them is read, and
				// the last one found wins.
				if ( ! IsValidRoomIndex( index ) ) {
					if (obj.Type == ObjectType.Sabot) {
						tilesetIndex = obj.Variables["tileset"].IntValue;
					}
					continue;
				}
				roomFactories[index.X, index.Y].AddObject( obj );
			}
		}

		private bool IsValidRoomIndex( Point roomIndex ) {
			return roomIndex.X >= 0 && roomIndex.X < roomFactories.GetLength(0) &&
				   roomIndex.Y >= 0 && roomIndex.Y < roomFactories.GetLength(1);
		}

		internal void CreateObjects( PrefabList prefabList ) {
			// A factory reached again through another cell is skipped once it reports
			// ObjectsCreated. When several rooms have a player spawn, the last one visited is the
			// one left on WorldFactory.
			foreach (var roomFactory in roomFactories) {
				if (roomFactory != null && ! roomFactory.ObjectsCreated) {
					roomFactory.CreateObjects( prefabList );
					if (roomFactory.PlayerSpawn != null) {
						WorldFactory.PlayerSpawn = roomFactory.PlayerSpawn;
					}
				}
			}
		}
		#region New Methods
		/// <summary>
		/// Makes three full passes: every room is created before any door linking, and doors are
		/// linked before trigger groups. No cell is null checked, so every cell needs a factory.
		/// </summary>
		internal Room[,] CreateRooms( PrefabListItem roomPrefab, List<ITriggerUnlocked> listOfUnlockedTriggers ) {
			var roomHorizontalCount = roomFactories.GetLength(0);
			var roomVerticalCount = roomFactories.GetLength(1);

			var rooms = new Room[roomHorizontalCount, roomVerticalCount];

			for (int i = 0; i < roomHorizontalCount; i++) {
				for (int j = 0; j < roomVerticalCount; j++) {
					// Cells whose factory already reports RoomCreated stay null in the returned
					// array.
					if (roomFactories[i, j].RoomCreated) continue;
					rooms[i, j] = roomFactories[i, j].CreateRoom( roomPrefab, listOfUnlockedTriggers );
				}
			}

			//Link doors in rooms.
			for (int i = 0; i < roomHorizontalCount; i++) {
				for (int j = 0; j < roomVerticalCount; j++) {
					var roomFactory = roomFactories[i, j];

					if (roomFactory.DoorsLinked) continue;

					roomFactory.LinkRoomDoorsAndTrees( roomFactories, listOfUnlockedTriggers );
				}
			}

			//Link trigger groups.
			for (int i = 0; i < roomHorizontalCount; i++) {
				for (int j = 0; j < roomVerticalCount; j++) {
					var roomFactory = roomFactories[i, j];
					if (roomFactory.TriggersLinked) continue;
					roomFactory.LinkTriggerGroups();
				}
			}

			return rooms;
		}

		/// <summary>
		/// Yields non-null cells with x outer and y inner; a multi-cell room's factory is yielded
		/// once for each cell it covers.
		/// </summary>
		public IEnumerator<RoomFactory> GetEnumerator() {
			for (int x = roomFactories.GetLowerBound(0); x <= roomFactories.GetUpperBound(0); x++) {
				for (int y = roomFactories.GetLowerBound(1); y <= roomFactories.GetUpperBound(1); y++) {
					var roomFactory = roomFactories[x, y];
					if (roomFactory != null) {
						yield return roomFactory;
					}
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// Pairs each stair without a target with the stair in the same cell on the previous floor,
		/// or else the next floor. It sets both ends, so the partner is skipped on its own floor's
		/// turn. Example: floor 2 cell (1,3) links to floor 1's stair there with GoingUp false, and
		/// floor 1's stair gets GoingUp true. Index must match this factory's slot in
		/// floorFactories.
		/// </summary>
		internal void LinkStairs( FloorFactory[] floorFactories ) {
			for ( int i = 0; i < roomHorizontalCount; i++ ) {
				for ( int j = 0; j < roomVerticalCount; j++ ) {
					if ( roomFactories[i, j].Stair == null || roomFactories[i, j].Stair.Target != null )
						continue;
					
					Stair linkedStair = null;
					bool goingUp = false;
					// A previous-floor room without a stair leaves linkedStair null, so the next
					// floor is tried.
					if ( Index > 0 && floorFactories[Index - 1].roomFactories[i, j] != null )
					{
						linkedStair = floorFactories[Index - 1].roomFactories[i, j].Stair;
						goingUp = false;
					}
					if ( linkedStair == null )
						if ( Index + 1 < floorFactories.Length && floorFactories[Index + 1].roomFactories[i, j] != null )
						{
							linkedStair = floorFactories[Index + 1].roomFactories[i, j].Stair;
							goingUp = true;
						}
					// An unpaired stair is only logged and stays without a target.
					if (linkedStair == null) {
						string room = RoomFactory.GetRoomCoordinateName( new Point( i, j ) );
						Debug.LogError( string.Format(
							"The stair in room {0}({1}) on floor {2} could not be linked to any other stairs.",
							room, new Point (i, j), Name )
						);
						continue;
					}
					roomFactories[i, j].Stair.GoingUp = goingUp;
					roomFactories[i, j].Stair.Target = linkedStair;
					linkedStair.Target = roomFactories[i, j].Stair;
					linkedStair.GoingUp = !goingUp;
				}
			}
		}
		#endregion
	}
}
