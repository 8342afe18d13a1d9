using World;
using World.Interfaces;

/// <summary>
/// A tile that plays its animation.
/// </summary>
public class AnimatedTile : TileObject, IAnimatedTile
{
	public override ObjectType Type { get { return ObjectType.AnimatedTile; } }
	public string Animation { get; set; }

	protected override void Play(SpriteAnimation sprite)
	{
		sprite.Play(Animation);
	}
}
