/*
 * Holds an inspector-set walk time for this enemy, given as a minimum and a maximum and exposed
 * read-only.
 */
using UnityEngine;

namespace Core.ConstantTypes.Enemies {
	public class JennyRichGreen : Enemy {
		[SerializeField] private float _minWalkTime = 1;
		[SerializeField] private float _maxWalkTime = 5;
		
		public float MinWalkTime {
			get { return _minWalkTime; }
		}

		public float MaxWalkTime {
			get { return _maxWalkTime; }
		}
	}
}
