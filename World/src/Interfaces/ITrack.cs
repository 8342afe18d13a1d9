/*
 * A track's room object component, with an integer Version.
 */
namespace World.Interfaces
{
	public interface ITrack : IRoomObject
	{
		int Version { get; set; }
	}
}
