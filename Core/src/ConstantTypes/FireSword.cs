/*
 * Inspector-tuned constants for the fire sword attack, exposed read-only: damage, when the attack
 * collider begins and ends, cooldown, cancel time and particle offsets.
 */
using Core.Collision;
using UnityEngine;

namespace Core.ConstantTypes
{
    public class FireSword : ScriptableObject
    {
        [SerializeField] int _damage = 2;
        /// <summary>
        /// With these defaults the collider window opens at 0.1 and closes at 0.2, so it lasts 0.1.
        /// </summary>
        [SerializeField] float _attackColliderBegin = 0.1f;
        [SerializeField] float _attackColliderEnd = 0.2f;
        [SerializeField] float _cooldown = 0.5f;
        [SerializeField] float _cancelTime = 0.1f;
        [SerializeField] AnimationOffset _attackParticleOffsets;

        public int Damage { get { return _damage; } }
        public float AttackColliderBegin { get { return _attackColliderBegin; } }
        public float AttackColliderEnd { get { return _attackColliderEnd; } }
        public AnimationOffset AttackParticleOffset {get { return _attackParticleOffsets; } }
        public float Cooldown { get { return _cooldown; } }
        public float CancelTime { get { return _cancelTime; } }
    }
}
