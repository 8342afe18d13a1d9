/*
 * A mirror's room object component, with a single IsSlash flag.
 */
namespace World.Interfaces
{
	public interface IMirror : IRoomObject
	{
		bool IsSlash { get; set; }
	}
}
