/*
 * An event run when its trigger group is solved, carrying its command.
 */
namespace World.Interfaces
{
	public interface ITriggeredEvent : IRoomObject
	{
		ITriggerGroup TriggerGroup { get; set; }
		string Command { get; set; }
	}
}
