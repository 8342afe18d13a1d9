using UnityEngine;

namespace Core.ConstantTypes {
	/// <summary>
	/// The player's animation asset; Constants hands it on and nothing reads a setting of it.
	/// </summary>
	public class PlayerAnimator : ScriptableObject {
	}
}
