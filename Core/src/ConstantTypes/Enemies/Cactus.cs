/*
 * Tuning values for the cactus enemy, read through properties.
 */
using UnityEngine;

namespace Core.ConstantTypes.Enemies {
	public class Cactus : Enemy {
		public float MinWalkTime {
			get { return _minWalkTime; }
		}
		public float MaxWalkTime {
			get { return _maxWalkTime; }
		}
		public float TurnSpeed {
			// Returns a tenth of the serialized value, so the default 20 reads as 2.
			get { return _turnSpeed / 10f; }
		}

		[SerializeField] private float _minWalkTime = 5;
		[SerializeField] private float _maxWalkTime = 6;
		[SerializeField] private float _turnSpeed = 20;
	}
}
