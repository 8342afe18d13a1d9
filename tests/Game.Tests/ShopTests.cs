using System.IO;
using Core;
using Xunit;
using World.Interfaces;

/// <summary>
/// The shop and the teleports, run by the start program: a game saved next to the shop's doors on
/// the main path, continued, and walked into the shop.
/// </summary>
[Collection("Engine")]
public class ShopTests : System.IDisposable
{
	const string Quit = "press Pause\nframes 10\naxis Vertical -1 1\naxis Vertical -1 1\naxis Vertical -1 1\naxis Vertical -1 1\npress MenuAccept\nframes 30\n";
	const string Continue = "frames 10\npress MenuAccept\nframes 10\npress MenuAccept\nframes 60\n";

	readonly string save = Path.Combine(Path.GetTempPath(), "shop-tests", Path.GetRandomFileName());

	static string[] Run(string script)
	{
		var output = new StringWriter();
		Assert.Equal(0, Host.Run(new StringReader(script), output));
		return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Ends a world left running as the pause menu's quit does (its kept objects first, so that
	/// the player unbinds from a live input manager), then the scene.
	/// </summary>
	public void Dispose()
	{
		foreach(var name in new[] { "Services", "Rendering", "Player(Clone)" })
			if(UnityEngine.GameObject.Find(name) != null)
				UnityEngine.Object.Destroy(UnityEngine.GameObject.Find(name));
		UnityEngine.Engine.Frame();
		Game.Tests.TestBed.NewScene();
	}

	/// <summary>
	/// Starts a game saved in room x of the main path's bottom row, at the tile, with the coins
	/// and the artifact given, and continues it.
	/// </summary>
	void ContinueAt(int room, int x, int y, int gold = 0, bool artifact = false)
	{
		Dispose();
		Host.Setup(save, false);
		Run(Continue);
		var profile = Profile.ActiveProfile;
		profile.CurrentRoom = new RoomVariable<Point>("MAINPATH", 0, room, 2, new Point(x, y));
		profile.Gold = gold;
		profile.GotArtifact = new Profile.Progress(artifact, 0f);
		Run(Quit + Continue);
	}

	/// <summary>
	/// Walks into the shop's door (left of room 3) or the teleport room's door (right of room 4).
	/// </summary>
	void EnterShop(int room, int gold = 0, bool artifact = false)
	{
		ContinueAt(room, room == 3 ? 70 : 99, 45, gold, artifact);
		Assert.Contains(" shop None ", Run("axis Horizontal " + (room == 3 ? -1 : 1) + " 30\nframes 200\nstatus\n")[0]);
	}

	[Theory]
	[InlineData("-1 60", " room 3,2 tile 69,45 ", "MAINPATH_AMB:Playing,MAINPATH:Playing")]
	[InlineData("1 200", " room 4,2 tile 100,45 ", "MAINPATH_AMB:Playing")]
	public void LeavingOnEitherEdgeGoesBackToItsDoorAndItsMusic(string walk, string arrival, string music)
	{
		EnterShop(3);
		var line = Run("axis Horizontal " + walk + "\nframes 200\nstatus\n")[0];
		Assert.Contains(arrival, line);
		Assert.Contains(" music " + music + " hud ", line);
		Assert.DoesNotContain(" shop ", line);
	}

	[Theory]
	[InlineData(200, "", "0 tools Sword,", true)]
	[InlineData(199, " \"You haven't got the coins for that.\"", "199 tools Stick,", false)]
	public void TheSwordIsSoldForItsPriceOnly(int gold, string said, string left, bool sold)
	{
		EnterShop(3, gold);
		var lines = Run("press MenuAccept\nframes 60\nstatus\npress MenuAccept\nframes 400\nstatus\n");
		Assert.Contains("shop Fire mode InGame \"A fire sword. It burns what it hits.\"", lines[0]);
		Assert.Contains("coins " + left, lines[1]);
		Assert.EndsWith(" shop None mode InGame" + said, lines[1]);
		Assert.Equal(sold, Profile.ActiveProfile.FireSwordUnlocked.Value && Profile.ActiveProfile.FireSwordBought.Value);
	}

	[Theory]
	[InlineData("", "PORTAL", "FOREST_AMB:Playing,PORTAL:Playing")]
	[InlineData("axis Horizontal 1 1\n", "ICE", "ICE_AMB:Playing,ICE2:Playing")]
	[InlineData("axis Horizontal -1 1\n", "FIRE", "VOLCANO:Playing")]
	public void TheRaftFliesToTheChosenDestinationAndItsMusic(string choice, string zone, string music)
	{
		EnterShop(4, artifact: true);
		var lines = Run("press MenuAccept\nframes 60\nstatus\n" + choice + "press MenuAccept\nframes 900\nstatus\n");
		Assert.Contains("shop Raft mode InGame \"The raft flies to the forest, the temple or the volcano.\"", lines[0]);
		Assert.Contains(" zone " + zone + " floor 0 room 0,0 ", lines[1]);
		Assert.Contains(" music " + music + " hud ", lines[1]);
	}

	[Fact]
	public void TheRaftWantsTheArtifact()
	{
		EnterShop(4);
		Assert.Contains("shop None mode InGame \"Without the artifact the raft won't lift.\"", Run("press MenuAccept\nframes 60\npress MenuAccept\nframes 60\nstatus\n")[0]);
	}

	[Theory]
	[InlineData(3, " room 3,2 tile 79,51 ")]
	[InlineData(4, " room 4,2 tile 87,50 ")]
	public void QuittingInsideContinuesOnTheMainPathBesideTheDoorUsed(int room, string place)
	{
		EnterShop(room);
		Assert.Contains(" zone MAINPATH floor 0" + place, Run(Quit + Continue + "status\n")[0]);
	}

	[Fact]
	public void ClosingTheGameInsideSavesNothing()
	{
		EnterShop(3);
		var file = System.Linq.Enumerable.Single(Directory.GetFiles(Path.GetDirectoryName(save), "save1.ittlesave", SearchOption.AllDirectories), f => f.StartsWith(save));
		var saved = File.ReadAllText(file);
		UnityEngine.Application.Quit();
		Assert.Equal(saved, File.ReadAllText(file));
	}
}
