/*
 * A spawn point that puts the player at a tile of a room.
 */
using Core;

namespace World.Interfaces
{
	public interface IPlayerSpawn : IRoomObject
	{
		void SpawnPlayer(Point tilePosition, IRoom startingRoom);
	}
}
