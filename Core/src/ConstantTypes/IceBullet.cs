/*
 * A projectile type with no settings of its own beyond those it inherits from Projectile.
 */
namespace Core.ConstantTypes {
	public class IceBullet : Projectile {
	}
}
