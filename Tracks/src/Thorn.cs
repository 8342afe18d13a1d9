using Core;

/// <summary>
/// A thorn shot by the cactus and the petal slug.
/// </summary>
public class Thorn : Projectile
{
	protected override Core.ConstantTypes.Projectile Data { get { return Constants.Thorn; } }
}
