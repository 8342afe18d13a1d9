/*
 * An old man's room object component: an Insane flag and message ID.
 */
namespace World.Interfaces
{
	public interface IOldMan : IRoomObject
	{
		bool Insane { get; set; }
		string MessageID { get; set; }
	}
}
