/*
 * Adds no settings of its own to Enemy.
 */
using UnityEngine;

namespace Core.ConstantTypes.Enemies {
	public class DeerJenny : Enemy {
		public DeerJenny() {}
	}
}
