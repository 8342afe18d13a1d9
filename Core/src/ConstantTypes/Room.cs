/*
 * Stores a room's tile dimensions. They default to Constants.NumTilesInRoomX and NumTilesInRoomY,
 * and serialized asset values override them.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class Room : ScriptableObject {
		public int TileCountHorizontal {
			get { return _tileCountHorizontal; }
		}
		public int TileCountVertical {
			get { return _tileCountVertical; }
		}

		[SerializeField] private int _tileCountHorizontal = Constants.NumTilesInRoomX;
		[SerializeField] private int _tileCountVertical = Constants.NumTilesInRoomY;

		private Room() {}
	}
}
