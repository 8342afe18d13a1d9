/*
 * A remarkable object's room object component, naming its message by ID.
 */
namespace World.Interfaces
{
	public interface IRemarkable : IRoomObject
	{
		string MessageID { get; set; }
	}
}
