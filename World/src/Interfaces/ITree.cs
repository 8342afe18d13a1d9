/*
 * A tree's component; Tree draws its Version as the Idle frame.
 */
namespace World.Interfaces
{
	public interface ITree : IRoomObject
	{
		int Version { get; set; }
	}
}
