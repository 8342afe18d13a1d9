using World;

/// <summary>
/// A spike floor tile, which hurts what walks on it.
/// </summary>
public class SpikeFloor : TileObject
{
	public override ObjectType Type { get { return ObjectType.SpikeFloor; } }
}
