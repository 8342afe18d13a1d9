namespace World.Interfaces
{
	/// <summary>
	/// One floor of a zone.
	/// </summary>
	public interface IFloor
	{
		IZone Zone { get; }
		/// <summary>
		/// The floor's 0-based index in its zone.
		/// </summary>
		int Index { get; }
	}
}
