/*
 * Handler for a trigger group's all-activated and all-deactivated events, given that group.
 */
namespace World.Interfaces
{
	public delegate void AllTriggerEvent(ITriggerGroup group);
}
