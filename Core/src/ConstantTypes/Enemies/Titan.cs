namespace Core.ConstantTypes.Enemies {
	/// <summary>
	/// Enemy with no settings beyond the shared enemy ones; its KnockBackForce throws the player
	/// back.
	/// </summary>
	public class Titan : Enemy {
	}
}
