using System.Globalization;

namespace Core.Utility {
	/// <summary>
	/// The culture that level files and save files are read and written with.
	/// </summary>
	public static class Parsing {
		public static CultureInfo Culture {
			get { return Constants.Culture; }
		}
	}
}
