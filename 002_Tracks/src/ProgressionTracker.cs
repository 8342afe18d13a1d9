/// <summary>
/// Where the player stands in the game, as Tippsie's tips read it.
/// </summary>
public static class ProgressionTracker
{
	/// <summary>
	/// The name of the zone the player is in.
	/// </summary>
	public static string CurrentZone
	{
		get { return Services.World.ActiveZone.Name; }
	}
}
