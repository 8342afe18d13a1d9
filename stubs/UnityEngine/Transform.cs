// Stand-in for the Unity engine (UnityEngine): the Transform hierarchy (position, rotation, scale through parents).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Position, rotation and scale of a GameObject relative to its parent.</summary>
	public class Transform : Component
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		private Vector3 localPos;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position
		{
			get { return (object)parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// Multiplies scales axis by axis and ignores rotations, so under a rotated parent with
			// non-uniform scale this can differ from Unity's lossyScale, which Unity takes from
			// the full world matrix.
			get { return (object)parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); }
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPos + localRot * Vector3.Scale(localScl, p);
			return (object)parentT == null ? q : parentT.TransformPoint(q);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = (object)parentT == null ? p : parentT.InverseTransformPoint(p);
			return Vector3.Divide(Quaternion.Inverse(localRot) * (q - localPos), localScl);
		}

		internal Transform root { get { return (object)parentT == null ? this : parentT.root; } }

		/// <summary>Setting the parent keeps the world position, rotation and scale, as Unity's setter does.</summary>
		public Transform parent
		{
			get { return parentT; }
			set
			{
				if ((object)value == (object)parentT) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				go.ChangeActive(() =>
				{
					if ((object)parentT != null) parentT.children.Remove(this);
					parentT = value;
					if ((object)value != null) value.children.Add(this);
				});
				position = p;
				rotation = r;
				localScl = (object)parentT == null ? s : Vector3.Divide(s, parentT.lossyScale);
			}
		}

		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (var c in cur.children) if (Alive(c) && c.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		public Transform FindChild(string name) { return Find(name); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
		public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }
	}
}
