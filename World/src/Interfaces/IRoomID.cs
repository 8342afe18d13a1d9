namespace World.Interfaces
{
	/// <summary>
	/// Identifies a room whether or not its scene object exists.
	/// </summary>
	public interface IRoomID
	{
		RoomSetupData Data { get; }
	}
}
