/*
 * A decoration's room object component, identified by an integer ID.
 */
namespace World.Interfaces
{
	public interface IDecoration : IRoomObject
	{
		int ID { get; set; }
	}
}
