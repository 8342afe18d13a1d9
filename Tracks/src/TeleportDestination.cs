using World;

/// <summary>
/// Where the player arrives from the shop's teleport: a door that is only arrived at.
/// </summary>
public class TeleportDestination : Door
{
	public override ObjectType Type { get { return ObjectType.TeleportDestination; } }
}
