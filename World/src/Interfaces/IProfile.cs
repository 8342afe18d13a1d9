/*
 * The profile's check for whether a trigger, by tag and room, is unlocked.
 */
namespace World.Interfaces
{
	public interface IProfile
	{
		bool IsTriggerUnlocked(int triggerTag, string zoneName, int floorIndex, int roomX, int roomY);
	}
}
