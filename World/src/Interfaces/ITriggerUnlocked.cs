namespace World.Interfaces
{
	/// <summary>
	/// A trigger group the save file says is unlocked.
	/// </summary>
	public interface ITriggerUnlocked
	{
		string ZoneID { get; }
		int FloorIndex { get; }
		int RoomX { get; }
		int RoomY { get; }
		int GroupID { get; }
	}
}
