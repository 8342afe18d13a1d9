/*
 * A main gate's room object component, identified by an integer ID.
 */
namespace World.Interfaces
{
	public interface IMainGate : IRoomObject
	{
		int ID { get; set; }
	}
}
