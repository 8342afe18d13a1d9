using World;
using World.Interfaces;

/// <summary>
/// A statue: a solid tile showing its image.
/// </summary>
public class Statue : TileObject, IStatue
{
	public override ObjectType Type { get { return ObjectType.Statue; } }
	public int Image { get; set; }

	protected override void Play(SpriteAnimation sprite)
	{
		sprite.PlaySingleFrame("Idle", Image);
	}
}
