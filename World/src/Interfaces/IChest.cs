/*
 * A chest's room object component, with its Contents as an integer.
 */
namespace World.Interfaces
{
	public interface IChest : IRoomObject
	{
		int Contents { get; set; }
	}
}
