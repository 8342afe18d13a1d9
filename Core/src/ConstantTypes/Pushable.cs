using Core.Collision;
using UnityEngine;

namespace Core.ConstantTypes {
	/// <summary>
	/// Shared settings of every block that can be pushed: speed, collision groups, the dust
	/// particle names and whether it holds down pressure plates.
	/// </summary>
	public class Pushable : ScriptableObject {
		[SerializeField] private float _moveSpeed = 3;
		[SerializeField] private CollisionGroups[] _collisionTags = { CollisionGroups.PushBlock, CollisionGroups.Pushable };
		[SerializeField] private CollisionGroups[] _collidesWithTags = { CollisionGroups.zSolidObjects, CollisionGroups.zSolidForEnemyAndBlocks, CollisionGroups.zCharacters };
		[SerializeField] private string _particleHorizontalDust = "PushBlockDustHorizontal";
		[SerializeField] private string _particleVerticalDust = "PushBlockDustVertical";
		[SerializeField] private bool _pushesDownPlates = true;

		/// <summary>
		/// World units a second.
		/// </summary>
		public float MoveSpeed {
			get { return _moveSpeed; }
		}
		public CollisionGroups[] CollisionTags {
			get { return _collisionTags; }
		}
		public CollisionGroups[] CollidesWithTags {
			get { return _collidesWithTags; }
		}
		public string ParticleHorizontalDust {
			get { return _particleHorizontalDust; }
		}
		public string ParticleVerticalDust {
			get { return _particleVerticalDust; }
		}
		public bool PushesDownPlates {
			get { return _pushesDownPlates; }
		}
	}
}
