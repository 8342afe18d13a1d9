using UnityEngine;

namespace Core.ConstantTypes.Enemies {
	/// <summary>
	/// Walk-time range and attack cooldown, plus the ranges at which this enemy attacks: within
	/// AttackRange of the player, and within DirectionAttackRange of the player's row or column.
	/// </summary>
	public class JennyRichYellow : Enemy {
		[SerializeField] private float _minWalkTime = 1;
		[SerializeField] private float _maxWalkTime = 5;
		[SerializeField] private float _attackCooldown = 1.0f;
		[SerializeField] private float _attackRange = 4;
		[SerializeField] private float _directionAttackRange = 0.5f;

		public float MinWalkTime {
			get { return _minWalkTime; }
		}

		public float MaxWalkTime {
			get { return _maxWalkTime; }
		}

		public float AttackCooldown {
			get { return _attackCooldown; }
		}

		public float AttackRange {
			get { return _attackRange; }
		}

		public float DirectionAttackRange {
			get { return _directionAttackRange; }
		}
	}
}
