/*
 * The kinds of object the player enters or leaves a room through.
 */
namespace World.Interfaces
{
	public enum TransportationObjectType
	{
		Door,
		ZoneDoor,
		Stair,
		PlayerSpawn,
		EdgeScroll,
		TeleportDestination,
		Warp,
		LoadMenu,
		Saving
	}
}
