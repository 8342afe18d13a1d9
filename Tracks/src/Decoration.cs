using World;
using World.Interfaces;

/// <summary>
/// A decoration drawn as its image.
/// </summary>
public class Decoration : TileObject, IDecoration
{
	public override ObjectType Type { get { return ObjectType.Decoration; } }
	public int ID { get; set; }

	protected override void Play(SpriteAnimation sprite)
	{
		sprite.PlaySingleFrame("Idle", ID);
	}
}
