using World;

/// <summary>
/// A door to another zone: a door whose linked door is in another zone, or none for the doors into the shop.
/// </summary>
public class ZoneDoor : Door
{
	public override ObjectType Type { get { return ObjectType.ZoneDoor; } }
}
