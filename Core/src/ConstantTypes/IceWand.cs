/*
 * Serialized tuning for the ice wand tool, each value exposed through a read-only property.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class IceWand : Tool {
		/// <summary>
		/// Unlike the other fields, this one has no initializer of its own, so it holds whatever
		/// the asset assigns.
		/// </summary>
		[SerializeField] private AnimationOffset _graphicOffsets;

		public float WallFreezeTime {
			get { return _wallFreezeTime; }
		}
		public AnimationOffset GraphicOffsets {
			get { return _graphicOffsets; }
		}
		public float BulletCreationDelay {
			get { return _bulletCreationDelay; }
		}
        public float DestroyShakeStrength
        {
            get
            {
                return _destroyShakeStrength;
            }
        }
        public float DestroyShakeNegation
        {
            get
            {
                return _destroyShakeNegation;
            }
        }

        [SerializeField] private float _wallFreezeTime = 5;
		[SerializeField] private float _bulletCreationDelay = 0.1f;
        [SerializeField] private float _destroyShakeStrength = 0.25f;
        [SerializeField] private float _destroyShakeNegation = 0.5f;

		/// <summary>
		/// The private constructor blocks creation with new from outside the class.
		/// </summary>
		private IceWand() {}
	}
}
