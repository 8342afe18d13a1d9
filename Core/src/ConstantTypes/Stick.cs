/*
 * Holds inspector settings for the stick attack and exposes them read-only. It covers burn time
 * and damage, and a begin time and an end time for the attack collider. It adds a cooldown, a
 * cancel time, a depth offset for fire particles and offsets for the attack particles. The private
 * constructor stops other code from calling new on the class.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class Stick : ScriptableObject {
		[SerializeField] private float _burnTime = 1.0f;
		[SerializeField] private int _damage = 1;
		/// <summary>
		/// With the defaults, the collider window opens at 0.1 and closes at 0.2, so it lasts 0.1.
		/// </summary>
		[SerializeField] private float _attackColliderBegin = 0.1f;
		[SerializeField] private float _attackColliderEnd = 0.2f;
		[SerializeField] private float _cooldown = 0.5f;
		[SerializeField] private float _cancelTime = 0.1f;
		[SerializeField] private float _fireParticleDepthOffset = 0.25f;
		[SerializeField] private AnimationOffset _attackParticleOffsets;

		private Stick() {
		}

		public float BurnTime {
			get { return _burnTime; }
		}

		public int Damage {
			get { return _damage; }
		}

		public float AttackColliderBegin {
			get { return _attackColliderBegin; }
		}

		public float AttackColliderEnd {
			get { return _attackColliderEnd; }
		}

		public float FireParticleDepthOffset {
			get { return _fireParticleDepthOffset; }
		}

		public AnimationOffset AttackParticleOffset{
			get { return _attackParticleOffsets; }
		}

		public float Cooldown {
			get { return _cooldown; }
		}

		public float CancelTime {
			get { return _cancelTime; }
		}
	}
}
