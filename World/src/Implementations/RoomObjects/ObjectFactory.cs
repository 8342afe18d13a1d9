/*
 * Turns one parsed level tile into its room object. The prefab is looked up by the tile's type,
 * and a switch picks the subclass that reads that type's tile variables. Exceptions thrown by
 * those constructors are printed instead of rethrown. Whenever no subclass instance results,
 * because the type has no case, its case only breaks, or construction failed, a plain
 * StaticRoomObject is built from the same prefab and position, so the switch never yields null.
 */
using System;

using Core;
using Core.Utility;

using World.Construction;
using World.Settings;

namespace World.Implementations.RoomObjects
{
	static class ObjectFactory
	{
		public static StaticRoomObject CreateObject(PrefabList prefabList, FileTile fileTile)
		{
			// A type missing from the list gives a null prefab here, and that null is still passed
			// on to the constructors.
			PrefabListItem prefab = prefabList[fileTile.Type];

			StaticRoomObject obj = null;

			try
			{
				switch (fileTile.Type)
				{
					case ObjectType.Statue:
						obj = new Statue(prefab, fileTile);
						break;
					case ObjectType.Door:
					case ObjectType.ZoneDoor:
						obj = new Door(prefab, fileTile);
						break;

					case ObjectType.Gate:
						obj = new Gate(prefab, fileTile);
						break;

					// These block types, and BombBlock below, leave obj null and therefore end up
					// as the plain fallback object.
					case ObjectType.Block:
					case ObjectType.PushBlock:
					case ObjectType.IceBlock:
					case ObjectType.Bomb:
						break;

					case ObjectType.Chest:
						obj = new Chest(prefab, fileTile);
						break;

					case ObjectType.Sand:
						obj = new Sand(prefab, fileTile);
						break;

					case ObjectType.SpikeFloor:
						obj = new SpikeFloor(prefab, fileTile);
						break;

					case ObjectType.BombBlock:
						break;

					case ObjectType.Mirror:
						obj = new Mirror(prefab, fileTile);
						break;

					case ObjectType.Sign:
						obj = new Sign(prefab, fileTile);
						break;

					case ObjectType.Tree:
						obj = new Tree(prefab, fileTile);
						break;

					case ObjectType.Track:
						obj = new Track(prefab, fileTile);
						break;

					case ObjectType.MainGate:
						obj = new MainGate(prefab, fileTile);
						break;

					case ObjectType.LightBlock:
						obj = new LightBlock(prefab, fileTile);
						break;

					case ObjectType.AnimatedTile:
						obj = new AnimatedTile(prefab, fileTile);
						break;

					case ObjectType.TriggeredEvent:
						obj = new TriggeredEvent(prefab, fileTile);
						break;

					case ObjectType.CutTrigger:
						obj = new CutTrigger(prefab, fileTile);
						break;

					case ObjectType.Remarkable:
						obj = new Remarkable(prefab, fileTile);
						break;

					case ObjectType.Decoration:
						obj = new Decoration(prefab, fileTile);
						break;

					case ObjectType.TeleportDestination:
						obj = new TeleportDestination(prefab, fileTile);
						break;

					case ObjectType.Warp:
						obj = new Warp(prefab, fileTile);
						break;

					case ObjectType.Stair:
						obj = new Stair(prefab, fileTile);
						break;

					case ObjectType.PlayerSpawn:
						obj = new PlayerSpawn(prefab, fileTile);
						break;

					case ObjectType.Oldman:
						obj = new OldMan(prefab, fileTile);
						break;

					// Pads and torches share the base trigger class, while fire basins and
					// crystals use subclasses that add a tile type or a timer.
					case ObjectType.TriggerPad:
					case ObjectType.TriggerTorch:
						obj = new BaseTrigger(prefab, fileTile);
						break;
					case ObjectType.TriggerFireBasin:
						obj = new FireBasin(prefab, fileTile);
						break;
					case ObjectType.TriggerCrystal:
						obj = new Crystal(prefab, fileTile);
						break;

					// The listed creature types fall through to default together with any unlisted
					// type, and none of them creates an object here.
					case ObjectType.JennyRichGreen:
					case ObjectType.JennyRichBlue:
					case ObjectType.JennyRichYellow:
					case ObjectType.Titan:
					case ObjectType.Turnip:
					case ObjectType.Pancake:
					case ObjectType.Picerate:
					case ObjectType.FlopFlop:
					case ObjectType.Cactus:
					case ObjectType.Fishbun:
					case ObjectType.Ghost:
					case ObjectType.PetalSlug:

					default:
						break;
				}
			}
			catch (Exception e)
			{
				// A failed constructor leaves obj null, so the tile still becomes a fallback
				// object after the error is printed with its stack trace.
				Error.PrintExceptionMessageWithStackTrace(e, null);
			}

			//always create a default version as fallback
			if (obj == null)
				obj = new StaticRoomObject(prefab, fileTile.Position);

			return obj;
		}
	}
}
