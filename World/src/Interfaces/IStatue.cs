/*
 * A statue's room object component, with an integer Image.
 */
namespace World.Interfaces
{
	public interface IStatue : IRoomObject
	{
		int Image { get; set; }
	}
}
