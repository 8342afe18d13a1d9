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

		internal static void FindShadowTypes(List<Point> shadowCasters, Room room)
		{
		}

		public static void CreateShadows(IRoomID roomID, WallShadowMap wallShadowMap)
		{
			// The cast assumes roomID is the RoomID implementation; another IRoomID type throws
			// InvalidCastException.
			Room myRoom = ((RoomID)roomID).Room;
			RoomSetupData roomData = myRoom.Data;
			// Rooms with no shadow list get no "WallShadows" holder object at all.
			if (roomData.Shadows == null)
			{
				return;
			}

			GameObject shadowHolder = new GameObject("WallShadows");
			Transform shadowParent = shadowHolder.transform;
			// The holder is parented under the room so the shadows follow and are destroyed with
			// it.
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
				// Every ShadowShape needs a case and a prefab in the map; an unhandled value
				// throws rather than placing nothing.
				default:
					throw new EnumException(shape);
			}

			Transform shadow = (Transform)Object.Instantiate(prefab);
			// Placed at the tile position with the wall-shadow depth before being attached to the
			// holder.
			Position2D.Set2DPosition(shadow, tilePosition, Constants.DepthOrder.WallShadow);
			shadow.parent = parent;
		}
	}
}
