/*
 * A wall's component; Wall draws SpriteIndex as the Idle frame.
 */
namespace World.Interfaces
{
	public interface IWall : IRoomObject
	{
		int SpriteIndex { get; set; }
	}
}
