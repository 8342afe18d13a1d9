/*
 * ScriptableObject tuning assets for projectiles: lifetime, speed, and shadow scale, offset and
 * alpha. MagicOrbBullet adds nothing, giving a distinct asset type with the same fields.
 * TheLichousFireBall adds a damage value that defaults to 1.
 */
using UnityEngine;

namespace Core.ConstantTypes {
    public class Projectile : ScriptableObject {

        public float LiveTime {
            get { return _liveTime; }
        }
        public float Speed {
            get { return _speed; }
        }
        public Vector2 ShadowScale {
            get { return _shadowScale; }
        }
        public Vector2 ShadowOffset {
            get { return _shadowOffset; }
        }
        public float ShadowAlpha {
            get { return _shadowAlpha; }
        }

        [SerializeField]
        private float _liveTime = 10f;
        [SerializeField]
        private float _speed = 0.5f;
        [SerializeField]
        private Vector2 _shadowScale = new Vector2(1f, 1f);
        /// <summary>
        /// Unlike the character shadow offsets, this defaults to (0, -0.5) rather than zero.
        /// </summary>
        [SerializeField]
        private Vector2 _shadowOffset = new Vector2(0f, -0.5f);
        [SerializeField]
        private float _shadowAlpha = 0.5f;
    }

    public class MagicOrbBullet : Projectile { }
    public class TheLichousFireBall : Projectile {
        public int Damage {
            get { return _damage; }
        }

        [SerializeField]
        private int _damage = 1;
    }
}
