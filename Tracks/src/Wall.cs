using World;
using World.Interfaces;

/// <summary>
/// A wall tile drawn as its image; images 5 to 8 are the corners.
/// </summary>
public class Wall : TileObject, IWall
{
	public override ObjectType Type { get { return ObjectType.Wall; } }
	public int SpriteIndex { get; set; }

	protected override void Play(SpriteAnimation sprite)
	{
		sprite.PlaySingleFrame("Idle", SpriteIndex);
	}
}
