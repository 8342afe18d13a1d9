using Core;

/// <summary>
/// A laser shot by the blue knight.
/// </summary>
public class Laser : Projectile
{
	protected override Core.ConstantTypes.Projectile Data { get { return Constants.Laser; } }
	protected override int Damage { get { return Constants.Laser.Damage; } }
}
