using System;

namespace Core {
	/// <summary>
	/// An integer X/Y pair: a tile position or a room index, with Y growing downward.
	/// </summary>
	public struct Point {
		public Point(int x, int y) : this() {
			X = x;
			Y = y;
		}

		public int X;
		public int Y;

		public static Point Zero {
			get { return new Point(0, 0); }
		}

		public static Point operator +(Point a, Point b) {
			return new Point(a.X + b.X, a.Y + b.Y);
		}
		public static Point operator -(Point a, Point b) {
			return new Point(a.X - b.X, a.Y - b.Y);
		}
		public static bool operator ==(Point a, Point b) {
			return a.X == b.X && a.Y == b.Y;
		}
		public static bool operator !=(Point a, Point b) {
			return !(a == b);
		}

		public override bool Equals(object obj) {
			return obj is Point && this == (Point)obj;
		}
		public override int GetHashCode() {
			return X * 397 ^ Y;
		}

		/// <summary>
		/// Written as "{X:1 Y:2}"; Parse reads this form back, so the two must stay in step.
		/// </summary>
		public override string ToString() {
			return string.Format(Utility.Parsing.Culture, "{{X:{0} Y:{1}}}", X, Y);
		}
		public static Point Parse(string text) {
			string[] parts = text.Trim('{', '}').Split(' ');
			return new Point(int.Parse(parts[0].Substring(2), Utility.Parsing.Culture), int.Parse(parts[1].Substring(2), Utility.Parsing.Culture));
		}
	}
}
