/*
 * Holds inspector-set settings for an axe projectile: its damage and its spin speed, both exposed
 * read-only.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class Axe : Projectile {
		[SerializeField] private int _damage = 1;
		[SerializeField] private float _spinSpeed = 360;

		public int Damage {
			get { return _damage; }
		}

		public float SpinSpeed {
			get { return _spinSpeed; }
		}
	}
}
