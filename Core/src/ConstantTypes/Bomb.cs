/*
 * Holds a bomb's tuning as serialized private fields, each returned unchanged by a read-only
 * property. The field initializers are defaults, used until serialized data replaces them.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class Bomb : Pushable {
		public float FuseTime {
			get { return _fuseTime; }
		}
		public float FreezeTime {
			get { return _freezeTime; }
		}
		public float IttleExplosionKnockBackForce {
			get { return _ittleExplosionKnockBackForce; }
		}
		public float EnemyExplosionKnockBackForce {
			get { return _enemyExplosionKnockBackForce; }
		}
		public float ChainReactionDelayTime {
			get { return _chainReactionDelayTime; }
		}
		public float BombNearExplosionTime {
			get { return _bombNearExplosionTime; }
		}
		public float FreezeShakeStartTime {
			get { return _freezeShakeStartTime; }
		}
		public float FreezeShakeMaxMagnitude {
			get { return _freezeShakeMaxMagnitude; }
		}
		public float FreezeShakeMinMagnitude {
			get { return _freezeShakeMinMagnitude; }
		}
		public float ExplosionShakeStrength {
			get { return _explosionShakeStrength; }
		}
		public float ExplosionShakeNegation {
			get { return _explosionShakeNegation; }
		}
		public int IttleDamage {
			get { return _ittleDamage; }
		}
		public int EnemyDamage {
			get { return _enemyDamage; }
		}
		public float ExplosionSizeX {
			get { return _explosionSizeX; }
		}
		public float ExplosionSizeY {
			get { return _explosionSizeY; }
		}

		/// <summary>
		/// Knockback force and damage are kept separately for Ittle and for enemies, so changing
		/// one leaves the other as it is.
		/// </summary>
		[SerializeField] private float _fuseTime = 20;
		[SerializeField] private float _freezeTime = 5;
		[SerializeField] private float _ittleExplosionKnockBackForce = 1;
		[SerializeField] private float _enemyExplosionKnockBackForce = 1;
		[SerializeField] private float _chainReactionDelayTime = 0.1f;
		[SerializeField] private float _bombNearExplosionTime = 1;
		[SerializeField] private int _ittleDamage = 4;
		[SerializeField] private int _enemyDamage = 2;
		[SerializeField] private float _freezeShakeStartTime = 1;
		/// <summary>
		/// Nothing here keeps the maximum at or above the minimum; the defaults are 1.0 and 0.5.
		/// </summary>
		[SerializeField] private float _freezeShakeMaxMagnitude = 1.0f;
		[SerializeField] private float _freezeShakeMinMagnitude = 0.5f;
		/// <summary>
		/// Width and height are set independently, both 3 by default.
		/// </summary>
		[SerializeField] private float _explosionSizeX = 3;
		[SerializeField] private float _explosionSizeY = 3;
		[SerializeField] private float _explosionShakeStrength = 0.25f;
		[SerializeField] private float _explosionShakeNegation = 0.5f;

		/// <summary>
		/// The private constructor keeps other code from creating a Bomb with new.
		/// </summary>
		private Bomb() {}
	}
}
