/*
 * Exception carrying only a message, which can be constructed only within this assembly.
 */
using System;

namespace World {
	public class ParseException : Exception {
		internal ParseException( string message ) : base( message ) {
		}
	}
}
