/*
 * Converts between world positions, tile coordinates and room indices, and between Direction
 * values, points and vectors. Going from tiles to world multiplies by the tile size. Room indices
 * are offset by one room, so room (0,0) starts one room's width and height away from the origin.
 * World positions are floored to tiles, and tiles go to rooms by integer division. Direction
 * offsets treat Up as negative y and Down as positive y.
 */
using System;
using UnityEngine;

namespace Core.Utility {
	public static class Position {
		public static Vector2 ToWorldPosition(this Point tilePosition) {
			// Gives the tile's corner, not its centre. For example, with tiles 16 wide and 16
			// high, tile (3,2) gives (48,32).
			return new Vector2(tilePosition.X * Constants.Tile.Width, tilePosition.Y * Constants.Tile.Height);
		}
		public static Vector2 ToWorldPositionFromRoom(Point roomIndex) {
			// With rooms of 10 by 8 tiles and 16-unit tiles, room (1,0) starts at ((1+1)*10*16,
			// (0+1)*8*16), which is (320,128).
			return new Vector2((roomIndex.X + 1) * Constants.Room.TileCountHorizontal * Constants.Tile.Width, (roomIndex.Y + 1) * Constants.Room.TileCountVertical * Constants.Tile.Height);
		}
		public static Point ToWorldPointFromRoom(Point roomIndex) {
			Vector2 vector = ToWorldPositionFromRoom(roomIndex);
			// The int casts truncate any fractional part toward zero.
			return new Point((int)vector.x, (int)vector.y);
		}
		public static Vector2 ToWorldFeetPosition(Point tilePosition) {
			// Adds half a tile in each axis to move from the tile's corner to its centre.
			return ToWorldPosition(tilePosition) + new Vector2(Constants.Tile.Width / 2.0f, Constants.Tile.Height / 2.0f);
		}

		public static Point ToTilePosition(this Vector2 worldPosition) {
			// Math.Floor puts negative positions in the right tile. For example, x = -1 with a
			// width of 16 gives tile -1, where a plain cast would give 0.
			return new Point((int)(Math.Floor(worldPosition.x / Constants.Tile.Width)), (int)(Math.Floor(worldPosition.y / Constants.Tile.Height)));
		}
		public static Point ToTilePositionFromRoom(this Point roomIndex) {
			// Uses the same one-room offset as ToWorldPositionFromRoom, counted in tiles, so room
			// (0,0) gives tile (TileCountHorizontal, TileCountVertical).
			return new Point((roomIndex.X + 1) * Constants.Room.TileCountHorizontal, (roomIndex.Y + 1) * Constants.Room.TileCountVertical);
		}
		public static Point ToRoomIndex(Vector3 worldPosition) {
			return ToRoomIndex(Position2D.FromVector3(worldPosition));
		}
		public static Point ToRoomIndex(Vector2 worldPosition) {
			return ToRoomIndex(ToTilePosition(worldPosition));
		}
		public static Point ToRoomIndex(Point tilePosition) {
			// Integer division truncates toward zero. With 10 tiles per room, tiles 10 to 19 give
			// room 0, while tiles 0 to 9 and also -1 to -9 all give room -1.
			return new Point(tilePosition.X / Constants.Room.TileCountHorizontal - 1, tilePosition.Y / Constants.Room.TileCountVertical - 1);
		}

		public static Point GetPointFromDirection(Direction direction) {
			return GetPointFromDirection(direction, Point.Zero);
		}
		public static Point GetPointFromDirection(Direction direction, Point startPoint) {
			return GetPointFromDirection(direction, startPoint, 1);
		}
		public static Point GetPointFromDirection(Direction direction, Point startPoint, int offsetLength) {
			switch(direction) {
				case Direction.Right:
					return new Point(startPoint.X + offsetLength, startPoint.Y);
				case Direction.Up:
					// Up lowers y and Down raises it, which matches the signs that GetDirection
					// reads back.
					return new Point(startPoint.X, startPoint.Y - offsetLength);
				case Direction.Left:
					return new Point(startPoint.X - offsetLength, startPoint.Y);
				case Direction.Down:
					return new Point(startPoint.X, startPoint.Y + offsetLength);
				default:
					// Direction.None lands here and throws. Of the helpers in this file that take
					// a Direction, only FlipDirection accepts None.
					throw new EnumException(direction);
			}
		}

		public static Vector2 GetVectorFromDirection(this Direction direction) {
			return GetVectorFromDirection(direction, Vector2.zero);
		}
		public static Vector2 GetVectorFromDirection(Direction direction, Vector2 startPosition) {
			return GetVectorFromDirection(direction, startPosition, 1.0f);
		}
		public static Vector2 GetVectorFromDirection(Direction direction, Vector2 startPosition, float offsetLength) {
			switch(direction) {
				case Direction.Right:
					return new Vector2(startPosition.x + offsetLength, startPosition.y);
				case Direction.Up:
					return new Vector2(startPosition.x, startPosition.y - offsetLength);
				case Direction.Left:
					return new Vector2(startPosition.x - offsetLength, startPosition.y);
				case Direction.Down:
					return new Vector2(startPosition.x, startPosition.y + offsetLength);
				default:
					throw new EnumException(direction);
			}
		}

		public static Direction FlipDirection(Direction direction) {
			switch(direction) {
				case Direction.Right:
					return Direction.Left;
				case Direction.Up:
					return Direction.Down;
				case Direction.Left:
					return Direction.Right;
				case Direction.Down:
					return Direction.Up;
				case Direction.None:
					return Direction.None;
				default:
					throw new EnumException(direction);
			}
		}

		public static Direction GetDirection(Vector2 direction) {
            // Only a vector with exactly one non-zero axis gets a direction. For example, (0,-3)
            // gives Up, while both (0,0) and (2,5) give None.
            if(direction.x == 0f && direction.y == 0f || direction.x != 0f && direction.y != 0f) {
				return Direction.None;
			}

			if(direction.x != 0f) {
				if(direction.x < 0f) {
					return Direction.Left;
				}

				return Direction.Right;
			}

			if(direction.y != 0) {
				if(direction.y < 0f) {
					return Direction.Up;
				}

				return Direction.Down;
			}

			return Direction.Right;
		}
		public static Direction GeneralDirectionFromVector(Vector2 vector) {
			// Unlike GetDirection, this picks the dominant axis, and a tie goes to the vertical
			// branch. So (2,-2) gives Up and (3,1) gives Right.
			if(vector == Vector2.zero) {
				return Direction.None;	
			}

			if(Mathf.Abs(vector.x) > Mathf.Abs(vector.y)) {
				if(vector.x > 0) {
					return Direction.Right;
				}

				return Direction.Left;
			}
			else {
				if(vector.y > 0) {
					return Direction.Down;
				}

				return Direction.Up;
			}
		}
		public static Direction GetDirection(Point direction) {
			// Converts the point to a vector and applies the same rule, so diagonal points and the
			// zero point give None.
			return GetDirection(new Vector2(direction.X, direction.Y));
		}
	}
}
