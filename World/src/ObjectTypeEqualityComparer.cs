/*
 * Compares ObjectType values with == and hashes them with their own GetHashCode, exposing one
 * shared instance through Default because the constructor is private.
 */
using System.Collections.Generic;

namespace World {
	class ObjectTypeEqualityComparer : IEqualityComparer<ObjectType> {
		static ObjectTypeEqualityComparer() {
			Default = new ObjectTypeEqualityComparer();
		}

		private ObjectTypeEqualityComparer() {}

		public static ObjectTypeEqualityComparer Default {get;private set;}

		public bool Equals( ObjectType x, ObjectType y ) {
			return x == y;
		}

		public int GetHashCode( ObjectType obj ) {
			return obj.GetHashCode();
		}
	}
}
