namespace World.Interfaces
{
	/// <summary>
	/// Where the shoppe sends the player when it closes.
	/// </summary>
	public enum ETeleportDestinations
	{
		Forest,
		Temple,
		Volcano,
		TeleportRoom,
		Out
	}
}
