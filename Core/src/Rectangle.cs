using UnityEngine;

namespace Core {
	/// <summary>
	/// An axis-aligned box in 2D space with y growing downward: (Left, Top) is the top-left corner.
	/// </summary>
	public struct Rectangle {
		public Rectangle(float x, float y, float width, float height) : this() {
			Left = x;
			Top = y;
			Width = width;
			Height = height;
		}

		public float Left { get; private set; }
		public float Top { get; private set; }
		public float Width { get; private set; }
		public float Height { get; private set; }

		public float Right {
			get { return Left + Width; }
		}
		public float Bottom {
			get { return Top + Height; }
		}
		public Vector2 Center {
			get { return new Vector2(Left + Width / 2, Top + Height / 2); }
		}

		/// <summary>
		/// Strict overlap: boxes that only touch along an edge do not intersect.
		/// </summary>
		public bool Intersects(Rectangle other) {
			return other.Left < Right && Left < other.Right && other.Top < Bottom && Top < other.Bottom;
		}
	}
}
