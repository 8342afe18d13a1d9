using System;

namespace Core {
	/// <summary>
	/// Thrown by a switch default for an enum value that the code does not handle.
	/// </summary>
	public class EnumException : Exception {
		public EnumException(Enum value) : base(string.Format("Unhandled {0} value: {1}", value.GetType().Name, value)) {
		}
	}
}
