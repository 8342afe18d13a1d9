/*
 * A gate's room object component, tied to a trigger group and door type.
 */
namespace World.Interfaces
{
	public interface IGate : IRoomObject
	{
		ITriggerGroup TriggerGroup { get; set; }
		DoorType DoorType { get; set; }
	}
}
