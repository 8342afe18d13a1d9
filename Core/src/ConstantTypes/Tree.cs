/*
 * Serializable record of one tree's layout. It holds a graphical offset, a main offset, a 3D
 * scale, and a collider offset and size, each zero by default and exposed read-only.
 */
using System;
using UnityEngine;

namespace Core.ConstantTypes {
	[Serializable]
	public class Tree {
		[SerializeField] private Vector2 _graphicalOffset = Vector2.zero;
		[SerializeField] private Vector2 _mainOffset = Vector2.zero;
		/// <summary>
		/// Scaling defaults to zero, so a tree whose scale is never set in the inspector has zero
		/// size.
		/// </summary>
		[SerializeField] private Vector3 _scaling = Vector3.zero;
		[SerializeField] private Vector2 _colliderOffset = Vector2.zero;
		[SerializeField] private Vector2 _colliderSize = Vector2.zero;

		public Vector2 GraphicalOffset {
			get { return _graphicalOffset; }
		}

		public Vector2 MainOffset {
			get { return _mainOffset; }
		}

		public Vector3 Scaling {
			get { return _scaling; }
		}

		public Vector2 ColliderOffset {
			get { return _colliderOffset; }
		}

		public Vector2 ColliderSize {
			get { return _colliderSize; }
		}
	}
}
