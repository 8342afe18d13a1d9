/*
 * Holds inspector settings for this enemy: a walk time given as a minimum and a maximum, plus a
 * cooldown between attacks, all exposed read-only.
 */
using UnityEngine;

namespace Core.ConstantTypes.Enemies {
	public class JennyRichBlue : Enemy {
		[SerializeField] private float _minWalkTime = 1;
		[SerializeField] private float _maxWalkTime = 5;
		[SerializeField] private float _attackCooldown = 1.0f;
		
		public float MinWalkTime {
			get { return _minWalkTime; }
		}

		public float MaxWalkTime {
			get { return _maxWalkTime; }
		}

		public float AttackCooldown {
			get { return _attackCooldown; }
		}
	}
}
