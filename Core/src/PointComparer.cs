using System.Collections.Generic;

namespace Core {
	/// <summary>
	/// A singleton comparer for Point keys, so dictionaries compare X and Y directly without boxing.
	/// </summary>
	public class PointComparer : IEqualityComparer<Point> {
		static PointComparer() {
			Comparer = new PointComparer();
		}

		private PointComparer() {}

		public static PointComparer Comparer {get;private set;}

		public bool Equals( Point x, Point y ) {
			return x == y;
		}

		public int GetHashCode( Point obj ) {
			return obj.GetHashCode();
		}
	}
}
