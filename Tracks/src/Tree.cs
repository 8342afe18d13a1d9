using World;
using World.Interfaces;

/// <summary>
/// A tree: a solid tile drawn as its version.
/// </summary>
public class Tree : TileObject, ITree
{
	public override ObjectType Type { get { return ObjectType.Tree; } }
	public int Version { get; set; }

	protected override void Play(SpriteAnimation sprite)
	{
		sprite.PlaySingleFrame("Idle", Version);
	}
}
