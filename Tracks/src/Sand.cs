using World;

/// <summary>
/// A sand tile, which blocks and enemies do not cross.
/// </summary>
public class Sand : TileObject
{
	public override ObjectType Type { get { return ObjectType.Sand; } }
}
