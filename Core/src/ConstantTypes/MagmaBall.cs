namespace Core.ConstantTypes {
	/// <summary>
	/// Projectile with no settings beyond the shared projectile ones.
	/// </summary>
	public class MagmaBall : Projectile {
	}
}
