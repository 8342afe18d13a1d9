using World;

/// <summary>
/// A warp: a door to its partner warp with the same destination number; going through keeps the warp active in the profile.
/// </summary>
public class Warp : Door
{
	public override ObjectType Type { get { return ObjectType.Warp; } }
	protected override string AnimationGroup { get { return "Warp"; } }
}
