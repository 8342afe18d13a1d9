/*
 * An enemy type that adds no settings beyond those it inherits from Enemy.
 */
namespace Core.ConstantTypes.Enemies {
	public class Fishbunjin : Enemy {
	}
}
