/*
 * ScriptableObject assets of tuning values for characters, exposed read-only through getters over
 * inspector-serialized fields. Enemy extends Character with freeze, knockback, spawn and death
 * timing, drop and shake values. Volcano extends Enemy with firing values, so each asset type
 * carries every field of its ancestors. The initializer defaults apply to newly created assets;
 * saved assets keep their serialized values.
 */
using Core.ConstantTypes.Enemies;
using UnityEngine;
 
namespace Core.ConstantTypes {
    public class Character : ScriptableObject {

        /// <summary>
        /// Four independent per-side values, each defaulting to 0.1. Nothing here ties them to
        /// CanGlide.
        /// </summary>
        public float GlideOffsetTop {
            get { return _glideOffsetTop; }
        }
        public float GlideOffsetBottom {
            get { return _glideOffsetBottom; }
        }
        public float GlideOffsetLeft {
            get { return _glideOffsetLeft; }
        }
        public float GlideOffsetRight {
            get { return _glideOffsetRight; }
        }
        public float MoveSpeed {
            get { return _moveSpeed; }
        }

        public float KnockTime {
            get { return _knockTime; }
        }
        public bool CanGlide {
            get { return _canGlide; }
        }
        public bool IsKnockable {
            get { return _isKnockable; }
        }
        public int StartingHealth {
            get { return _startingHealth; }
        }
        /// <summary>
        /// InvincibleTime is a duration, while IsInvincible is a separate flag that defaults to
        /// false; neither setting affects the other here.
        /// </summary>
        public float InvincibleTime {
            get { return _invincibleTime; }
        }
        public bool IsInvincible {
            get { return _isInvincible; }
        }
        public Vector2 FeetOffset {
            get { return _feetOffset; }
        }
        public Vector2 ShadowOffset {
            get { return _shadowOffset; }
        }
        /// <summary>
        /// Defaults to (1, 1), unlike the offsets, which default to zero.
        /// </summary>
        public Vector2 ShadowScale {
            get { return _shadowScale; }
        }
        public bool ShouldDieOverSpikes {
            get { return _shouldDieOverSpikes; }
        }

        [SerializeField]
        private float _moveSpeed = 1f;
        [SerializeField]
        private float _knockTime = 1f;
        [SerializeField]
        private bool _canGlide = true;
        [SerializeField]
        private bool _isKnockable = true;
        /// <summary>
        /// Defaults to 1, and MoveSpeed, KnockTime and InvincibleTime also default to 1.
        /// </summary>
        [SerializeField]
        private int _startingHealth = 1;
        [SerializeField]
        private float _invincibleTime = 1f;

        //Glide offsets
        [SerializeField]
        private float _glideOffsetTop = 0.1f;
        [SerializeField]
        private float _glideOffsetBottom = 0.1f;
        [SerializeField]
        private float _glideOffsetLeft = 0.1f;
        [SerializeField]
        private float _glideOffsetRight = 0.1f;
        //Shadow settings
        [SerializeField]
        private Vector2 _shadowOffset = Vector2.zero;
        [SerializeField]
        private bool _isInvincible = false;
        [SerializeField]
        private Vector2 _feetOffset = Vector2.zero;
        [SerializeField]
        private Vector2 _shadowScale = new Vector2(1, 1);
        [SerializeField]
        private bool _shouldDieOverSpikes = true;
    }

    /// <summary>
    /// Adds enemy-only settings on top of every Character field. Volcano derives from this class in
    /// turn.
    /// </summary>
    public class Enemy : Character {

        public float FreezeTime {
            get { return _freezeTime; }
        }
        public float FreezeShakeStartAtFraction {
            get { return _freezeShakeStartAtFraction; }
        }
        /// <summary>
        /// The minimum and maximum default to 0.2 and 0.6; nothing here enforces that the minimum
        /// stays below the maximum.
        /// </summary>
        public float FreezeShakeMinMagnitude {
            get { return _freezeShakeMinMagnitude; }
        }
        public float FreezeShakeMaxMagnitude {
            get { return _freezeShakeMaxMagnitude; }
        }
        public Vector2 FreezeParticleOffset {
            get { return _freezeParticleOffset; }
        }
        public float KnockBackForce {
            get { return _knockBackForce; }
        }
        public float SpawnDelay {
            get { return _spawnDelay; }
        }
        public float DeathDelay {
            get { return _deathDelay; }
        }
        public int Damage {
            get { return _damage; }
        }
        public float FlyTime {
            get { return _flyTime; }
        }
        public float FlyDistance {
            get { return _flyDistance; }
        }
        public float DieParticleDelay {
            get { return _dieParticleDelay; }
        }
        public Vector2 MeltOffset {
            get { return _meltOffset; }
        }
        public Vector2 DeathEffectOffset {
            get { return _deathEffectOffset; }
        }
        /// <summary>
        /// Defaults to 100f / 3f, about 33.33, computed in float.
        /// </summary>
        public float PercentageOfHeartDrops {
            get { return _percentageOfHeartDrops; }
        }
        public float DeathShakeStrength {
            get { return _deathShakeStrength; }
        }
        public float DeathShakeNegation {
            get { return _deathShakeNegation; }
        }

        [SerializeField]
        private float _freezeTime = 2f;
        [SerializeField]
        private float _freezeShakeStartAtFraction = 0.75f;
        [SerializeField]
        private float _freezeShakeMinMagnitude = 0.2f;
        [SerializeField]
        private float _freezeShakeMaxMagnitude = 0.6f;
        [SerializeField]
        private Vector2 _freezeParticleOffset = Vector2.zero;

        [SerializeField]
        private float _knockBackForce = 1f;
        [SerializeField]
        private float _spawnDelay = 0.2f;
        [SerializeField]
        private float _deathDelay = 0.2f;
        [SerializeField]
        private int _damage = 1;
        [SerializeField]
        private float _flyTime = 1f;
        [SerializeField]
        private float _flyDistance = 10f;
        [SerializeField]
        private float _dieParticleDelay = 0.1f;
        [SerializeField]
        private Vector2 _meltOffset = Vector2.zero;
        [SerializeField]
        private Vector2 _deathEffectOffset = Vector2.zero;
        /// <summary>
        /// Expressed on a 0 to 100 scale by the default, not as a 0 to 1 fraction.
        /// </summary>
        [SerializeField]
        private float _percentageOfHeartDrops = 100f / 3f;
        [SerializeField]
        private float _deathShakeStrength = 0.15f;
        [SerializeField]
        private float _deathShakeNegation = 0.45f;
    }
}

namespace Core.ConstantTypes.Enemies {
    public class Volcano : Enemy {

        public float FireCooldown {
            get { return _fireCooldown; }
        }
        /// <summary>
        /// Stored as a squared distance. The default of 25 matches a distance of 5 when compared
        /// against a squared distance, which needs no square root.
        /// </summary>
        public float FireDistanceSquared {
            get { return _fireDistanceSquared; }
        }
        public int ExplosionDamage {
            get { return _explosionDamage; }
        }

        [SerializeField]
        private float _fireCooldown = 5;
        [SerializeField]
        private float _fireDistanceSquared = 25;
        [SerializeField]
        private int _explosionDamage = 1;
    }
}
