using System;
using System.Collections.Generic;
using System.IO;
using World.Construction;
using World.Factories;
using World.Implementations;
using World.Settings;
using World.Implementations.RoomObjects;
using World.Interfaces;

using UnityEngine;

using Core;
using Core.ConstantTypes;
using Core.Utility;
using Debug = UnityEngine.Debug;

namespace World
{
	/// <summary>
	/// Reads level files, groups them into zones by file name, builds every zone, then links zone
	/// doors and warps across zones. Build must run before either SpawnPlayer overload, since both
	/// use the world it sets.
	/// </summary>
	public class WorldFactory
	{
		//used to sort the levels into the correct 'zones'
		private static readonly char[] Numbers = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

		private WorldFactorySettings settings;
		private Parser levelParser;

		private List<ZoneFactory> zoneFactories;
		private Implementations.World world;

		//temporary stuff used to relink the zone doors to each other
		private ITransportationObject itanTeleportDoor;
		private ITransportationObject itanDoor;
		private ITransportationObject itanBackyard;
		private ITransportationObject templeStart;
		private ITransportationObject volcanoStart;
		private ITransportationObject forestStart;

		internal ZoneFactory this[int zoneIndex] { get { return zoneFactories[zoneIndex]; } }
		internal int Count { get { return zoneFactories.Count; } }

		public WorldFactory(WorldFactorySettings settings)
		{
			this.settings = settings;
			// The prefab map must be built before any zone reads PrefabList, because its indexer
			// and Contains use that map.
			this.settings.PrefabList.BuildMap();
			this.levelParser = new Parser();
		}

		internal PlayerSpawn PlayerSpawn { get; set; }

		public IWorld Build(List<ITriggerUnlocked> listOfUnlockedTriggers, IProfile profile, string customPath = null)
		{
			// FindAllZones creates a new zoneFactories list on each call, so a second Build starts
			// from fresh zones.
			this.FindAllZones(customPath);

			Zone[] zones = new Zone[this.zoneFactories.Count];
			for (var i = 0; i < this.zoneFactories.Count; i++)
				zones[i] = this.zoneFactories[i].Build(listOfUnlockedTriggers, profile);

			// Linking runs only after every zone is built, because door and warp targets can sit
			// in any zone.
			this.LinkZoneDoors();

			this.world = new Implementations.World(zones, this.itanDoor, this.itanTeleportDoor, this.itanBackyard, this.templeStart, this.volcanoStart, this.forestStart);

			return this.world;
		}

		public void SpawnPlayer()
		{
			this.world.SpawnPlayer(this.PlayerSpawn);
		}

		public void SpawnPlayer(string zoneID, int floorIndex, int roomX, int roomY, Point tile)
		{
			this.world.SpawnPlayer(zoneID, floorIndex, roomX, roomY, tile, this.settings.PrefabList);
		}

		private void LinkZoneDoors()
		{
			foreach (ZoneFactory zone in this.zoneFactories)
			{
				foreach (FloorFactory floor in zone)
				{
					foreach (RoomFactory room in floor)
					{
						foreach (TeleportDestination destination in room.TeleportDestinations)
						{
							// The last teleport destination found in each of these four zones
							// wins. A destination in any other zone stops the build.
							if (zone.Name == "PORTAL")
								this.forestStart = destination;
							else if (zone.Name == "ICE")
								this.templeStart = destination;
							else if (zone.Name == "FIRE")
								this.volcanoStart = destination;
							else if (zone.Name == "MAINPATH")
								this.itanBackyard = destination;
							else
								throw new Exception("A teleport destination where a teleport destination doesn't belong?");
						}
						foreach (Door door in room.ZoneDoors)
						{
							// Doors into ITAN are not linked here. Only IDs 1000 and 1001 are kept
							// and handed to World; other IDs are skipped.
							if (door.TargetZone == "ITAN")
							{
								switch (door.DoorID)
								{
									case 1000:	// portal door to itan
										this.itanDoor = door;
										break;
									case 1001:	// itan backyard door to itan
										this.itanTeleportDoor = door;
										break;
									default:
										break;
								}
								continue;
							}

							
							ZoneFactory tZone = FindZone(door.TargetZone);
							if (tZone == null)
							{
								String error = "The zone door in room " + room.Room.Data.Name + " can't find the zone named " + door.TargetZone;
								Debug.LogError(error);
							}
							else
							{
								// The target floor and room are looked up by index. Inside that
								// room, the first door whose DoorID equals TargetDoorID is used.
								FloorFactory tFloor = tZone[door.TargetFloor];
								RoomFactory tRoom = tFloor[door.TargetRoom];
								foreach (Door tDoor in tRoom.ZoneDoors)
								{
									if (door.TargetDoorID == tDoor.DoorID)
									{
										door.Target = tDoor;
										break;
									}
								}

								if (door.Target == null)
								{
									String error = "A zone door in zone " + room.Room.Data.Floor.Zone.Name + " on floor " + room.Room.Data.Floor.Index + " in the room " + room.Room.Data.Name
											 + " can't find a target door in room " + tRoom.Room.Data.Name;
									Debug.LogError(error);
								}
							}
						}
					}
				}
			}

			foreach (ZoneFactory zone in this.zoneFactories)
			{
				foreach (FloorFactory floor in zone)
				{
					foreach (RoomFactory room in floor)
					{
						foreach (Warp warp in room.Warps)
						{
							// Warps pair by a shared WarpDestination value, searched across all
							// zones. If more than two warps share a value, the last partner found
							// wins. Every warp scans every warp, so the cost grows with the square
							// of the warp count.
							int warpDestination = warp.WarpDestination;
							Warp target = null;
							foreach (ZoneFactory zoneTarget in this.zoneFactories)
							{
								foreach (FloorFactory floorTarget in zoneTarget)
								{
									foreach (RoomFactory roomTarget in floorTarget)
									{
										//test all warps in every room to find the correct destination:
										foreach (Warp warpTarget in roomTarget.Warps)
										{
											//never pick yourself:
											if (warp != warpTarget && warpTarget.WarpDestination == warpDestination)
												target = warpTarget;
										}
									}
								}
							}
							//target MUST be set by the end of this if:
							if (target == null)
								Debug.LogError("Warp with destination: " + warpDestination + " can't find it's partner.");
							// Target is assigned even when it is null, after the error is logged.
							warp.Target = target;
						}
					}
				}
			}
		}

		/// <summary>
		/// The comparison is case-sensitive, and zone names are stored upper-cased, so door target
		/// zones must be upper-case to match.
		/// </summary>
		private ZoneFactory FindZone(string zoneName)
		{
			foreach (ZoneFactory zonefac in this.zoneFactories)
				if (zonefac.Name == zoneName)
					return zonefac;
			return null;
		}

		/// <summary>
		/// A custom path takes precedence over the debug world, and the debug world over the normal
		/// level files. A custom path that can't be read is logged and the world built as without
		/// it.
		/// </summary>
		private void FindAllZones(string customPath = null)
		{
			InternalCustomTextAsset[] files = null;
			//sets levels as the files in the settings:
			if (customPath != null)
			{
				files = new InternalCustomTextAsset[1];
				try
				{
					files[0] = new InternalCustomTextAsset(File.ReadAllText(customPath), Path.GetFileNameWithoutExtension(customPath));
					Debug.Log("Success");
				}
				catch (Exception e) { Debug.LogError(e.Message); customPath = null; }
			}
			if (customPath == null && this.settings.UseDebugWorld)
			{
				files = new InternalCustomTextAsset[this.settings.DebugLevelFiles.Length];
				for (int i = 0; i < files.Length; ++i)
					files[i] = new InternalCustomTextAsset(this.settings.DebugLevelFiles[i]);
			}
			else if (customPath == null)
			{
				files = new InternalCustomTextAsset[this.settings.LevelFiles.Length];
				for (int i = 0; i < files.Length; ++i)
					files[i] = new InternalCustomTextAsset(this.settings.LevelFiles[i]);
			}

			this.zoneFactories = new List<ZoneFactory>();

			foreach (InternalCustomTextAsset file in files)
			{
				// The zone name is the text before the first digit, and the rest is the floor
				// number. For example, "Fire12" gives zone "FIRE" and floor "12". A name with no
				// digit makes Substring throw, and a suffix such as "1b" makes int.Parse throw.
				int split = file.name.IndexOfAny(Numbers);
				string zoneName = file.name.Substring(0, split);
				string floorNumber = file.name.Substring(split);

				//used purely for error checking:
				int.Parse(floorNumber, Parsing.Culture);

				zoneName = zoneName.ToUpperInvariant();

				ZoneFactory zone = new ZoneFactory(zoneName, this, this.levelParser, this.settings.PrefabList, this.settings.WallShadowMap);

				//check if zone already exists in this.zoneFactories
				int indexCurrentZone = this.zoneFactories.IndexOf(zone);

				if (indexCurrentZone >= 0)
					//previous identical zone exists, replace the later current zone with the earlier identical one. 
					//in the earlier identical zone, add the later files instead.
					zone = this.zoneFactories[indexCurrentZone];
				else //no previous identical zone exists, add a new zone to the list of zones
					this.zoneFactories.Add(zone);
				zone.AddFloor(file);
			}
		}
	}
}
