/// <summary>
/// Where the player stands in the game, as Tippsie's tips read it, and the milestones that a zone
/// change records in the profile.
/// </summary>
public static class ProgressionTracker
{
	private static string zoneLeft;

	/// <summary>
	/// The name of the zone the player is in.
	/// </summary>
	public static string CurrentZone
	{
		get { return Services.World.ActiveZone.Name; }
	}

	/// <summary>
	/// A zone transition begins: the zone the player is in is the one left.
	/// </summary>
	public static void ZoneTransitionBegin()
	{
		zoneLeft = CurrentZone;
	}

	/// <summary>
	/// A zone transition ends in another zone: entering the tutorial or the castle, leaving the
	/// tutorial for the main path and coming back from a temple are recorded.
	/// </summary>
	public static void ZoneTransitionEnd()
	{
		Profile profile = Profile.ActiveProfile;
		string zone = CurrentZone;
		if (zone == zoneLeft)
		{
			return;
		}
		if (zone == "TUTORIAL")
		{
			profile.EnteredTutorial = new Profile.Progress(true);
		}
		if (zoneLeft == "TUTORIAL" && zone == "MAINPATH")
		{
			profile.CompletedTutorial = new Profile.Progress(true);
		}
		if (zone == "CASTLE")
		{
			profile.EnteredCastle = new Profile.Progress(true);
		}
		if (zoneLeft == "FIRE")
		{
			profile.ReturnedFromFireTemple = new Profile.Progress(true);
		}
		if (zoneLeft == "ICE")
		{
			profile.ReturnedFromIceTemple = new Profile.Progress(true);
		}
		if (zoneLeft == "PORTAL")
		{
			profile.ReturnedFromPortalTemple = new Profile.Progress(true);
		}
	}
}
