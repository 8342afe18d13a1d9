/*
 * Works out wall shadows for a room and later spawns them as Unity objects. FindShadowTypes runs
 * first and stores a Shadow list in the room's data. CreateShadows reads that list and does
 * nothing if it was never filled. Otherwise it instantiates one WallShadowMap prefab per entry
 * under a new "WallShadows" object parented to the room.
 */
namespace World.Factories
{
	using System.Collections.Generic;
	using Core;
	using Interfaces;
	using Room = World.Implementations.Room;
	using RoomID = Implementations.RoomID;
	using UnityEngine;

	/// <summary>Helper class to create shadows automatically.</summary>
	public static class ShadowFactory
	{
		/// <summary>
		/// A floor tile position paired with the shadow shape to draw there.
		/// </summary>
		internal struct Shadow
		{
			public Point Position;
			public ShadowShape Shape;

			public Shadow(Point position, ShadowShape shape)
			{
				this.Position = position;
				this.Shape = shape;
			}
		}

		/// <summary>
		/// Gives each floor tile of the room with a shadow caster (a wall tile or one of the given
		/// door tiles) above, left or above-left of it the shadow shape those casters make, and keeps
		/// the shadows in the room's data for CreateShadows.
		/// </summary>
		internal static void FindShadowTypes(List<Point> shadowCasters, Room room)
		{
			// The given door tiles and the room's wall tiles go into one set so every neighbour
			// check is a single lookup.
			HashSet<Point> casters = new HashSet<Point>(shadowCasters, PointComparer.Comparer);
			Point topLeft = Core.Utility.Position.ToTilePositionFromRoom(room.Data.Index);
			for (int x = topLeft.X; x < topLeft.X + room.Data.Width; x++)
			{
				for (int y = topLeft.Y; y < topLeft.Y + room.Data.Height; y++)
				{
					TileType tile = room.GetTileTypeAt(new Point(x, y));
					// Every tile type from Wall to WallCornerDownRight, in enum order, counts as a
					// caster.
					if (tile >= TileType.Wall && tile <= TileType.WallCornerDownRight)
						casters.Add(new Point(x, y));
				}
			}
			room.Data.Shadows = new List<Shadow>();
			for (int x = topLeft.X; x < topLeft.X + room.Data.Width; x++)
			{
				for (int y = topLeft.Y; y < topLeft.Y + room.Data.Height; y++)
				{
					bool up = casters.Contains(new Point(x, y - 1)), left = casters.Contains(new Point(x - 1, y)), upLeft = casters.Contains(new Point(x - 1, y - 1));
					// A caster tile gets no shadow, and neither does a tile with no caster above,
					// to the left or above-left.
					if (casters.Contains(new Point(x, y)) || !up && !left && !upLeft)
						continue;
					// Caster above and to the left gives LShape. Above only gives Horizontal with
					// upLeft and HorizontalEdge without it. Left only gives Vertical or
					// VerticalEdge the same way, and upLeft alone gives Box; e.g. a wall above and
					// above-left but not left gives Horizontal.
					room.Data.Shadows.Add(new Shadow(new Point(x, y), up && left ? ShadowShape.LShape
						: up ? (upLeft ? ShadowShape.Horizontal : ShadowShape.HorizontalEdge)
						: left ? (upLeft ? ShadowShape.Vertical : ShadowShape.VerticalEdge) : ShadowShape.Box));
				}
			}
		}

		public static void CreateShadows(IRoomID roomID, WallShadowMap wallShadowMap)
		{
			// The cast assumes roomID is the RoomID implementation; any other IRoomID throws
			// InvalidCastException.
			Room myRoom = ((RoomID)roomID).Room;
			RoomSetupData roomData = myRoom.Data;
			// Shadows stays null until FindShadowTypes has run for this room.
			if (roomData.Shadows == null)
			{
				return;
			}

			GameObject shadowHolder = new GameObject("WallShadows");
			Transform shadowParent = shadowHolder.transform;
			shadowParent.parent = myRoom.RoomComponent.Transform; // myRoom should NEVER be null
			
			foreach (Shadow shadow in roomData.Shadows)
			{
				CreateShadow(wallShadowMap, shadow.Shape, shadowParent, shadow.Position);
			}
		}

		private static void CreateShadow(WallShadowMap wallShadowMap, ShadowShape shape, Transform parent, Point tilePosition)
		{
			Transform prefab;
			switch (shape)
			{
				case ShadowShape.LShape:
					prefab = wallShadowMap.LShape;
					break;
				case ShadowShape.HorizontalEdge:
					prefab = wallShadowMap.HorizontalEdge;
					break;
				case ShadowShape.VerticalEdge:
					prefab = wallShadowMap.VerticalEdge;
					break;
				case ShadowShape.Box:
					prefab = wallShadowMap.Box;
					break;
				case ShadowShape.Horizontal:
					prefab = wallShadowMap.Horizontal;
					break;
				case ShadowShape.Vertical:
					prefab = wallShadowMap.Vertical;
					break;
				default:
					// A shape with no prefab mapping throws EnumException.
					throw new EnumException(shape);
			}

			Transform shadow = (Transform)Object.Instantiate(prefab);
			Position2D.Set2DPosition(shadow, tilePosition, Constants.DepthOrder.WallShadow);
			shadow.parent = parent;
		}
	}
}
