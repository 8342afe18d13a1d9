/*
 * Holds the inspector-set damage for this projectile type, which defaults to 2.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class Laser : Projectile {
		[SerializeField] private int _damage = 2;

		public int Damage {
			get { return _damage; }
		}
	}
}
