using Core;

/// <summary>
/// A fireball of the ice temple boss.
/// </summary>
public class TheLichousFireBall : Projectile
{
	protected override Core.ConstantTypes.Projectile Data { get { return Constants.TheLichousFireBall; } }
	protected override int Damage { get { return Constants.TheLichousFireBall.Damage; } }
}
