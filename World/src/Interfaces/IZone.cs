namespace World.Interfaces
{
	/// <summary>
	/// A zone: the floors read from the level files of one name.
	/// </summary>
	public interface IZone
	{
		string Name { get; }
	}
}
