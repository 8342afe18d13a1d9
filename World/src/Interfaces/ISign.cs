/*
 * A sign's room object component, naming its message by ID.
 */
namespace World.Interfaces
{
	public interface ISign : IRoomObject
	{
		string MessageID { get; set; }
	}
}
