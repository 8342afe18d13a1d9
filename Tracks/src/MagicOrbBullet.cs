using Core;

/// <summary>
/// A bullet of the magic orb.
/// </summary>
public class MagicOrbBullet : Projectile
{
	protected override Core.ConstantTypes.Projectile Data { get { return Constants.MagicOrbBullet; } }

	/// <summary>
	/// Removes the bullet when its orb goes away.
	/// </summary>
	public void ForceRemove()
	{
		Remove();
	}
}
