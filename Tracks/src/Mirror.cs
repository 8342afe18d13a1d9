using World;
using World.Interfaces;

/// <summary>
/// A mirror standing on one of the two diagonals of its tile.
/// </summary>
public class Mirror : TileObject, IMirror
{
	public override ObjectType Type { get { return ObjectType.Mirror; } }
	public bool IsSlash { get; set; }

	protected override void Play(SpriteAnimation sprite)
	{
		sprite.Play(IsSlash ? "Slash" : "Backslash");
	}
}
