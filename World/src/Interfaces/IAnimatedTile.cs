/*
 * An animated tile's room object component, holding its Animation as a string.
 */
namespace World.Interfaces
{
	public interface IAnimatedTile : IRoomObject
	{
		string Animation { get; set; }
	}
}
