/*
 * Holds one raw text value from a level file and parses it again on every int or float read, using
 * the shared parsing culture.
 */
using Core;
using Utility = Core.Utility;

namespace World.Construction {
	public class Variable {
		public Variable( string value ) {
			RawValue = value;
		}

		public string RawValue {get;private set;}

		public int   IntValue    { get { return int.Parse( RawValue, Utility.Parsing.Culture ); } }
		public float FloatValue  { get { return float.Parse( RawValue, Utility.Parsing.Culture ); } }
		public string StringValue { get { return RawValue; } }
	}
}
