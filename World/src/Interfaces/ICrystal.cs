namespace World.Interfaces
{
	public interface ICrystal : IRoomObject
	{
		/// <summary>
		/// In seconds.
		/// </summary>
		float ActiveTime { get; set; }
	}
}
