/*
 * Holds the inspector-set damage for this projectile type, which defaults to 1.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class DeerJennyMagicBall : Projectile {
		[SerializeField] private int _damage = 1;

		public int Damage {
			get { return _damage; }
		}
	}
}
