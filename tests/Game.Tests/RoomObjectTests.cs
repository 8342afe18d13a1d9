/*
 * Saves a game standing on a chosen tile of a western-zone room, continues it through the menu,
 * and drives input scripts through Host.Run to check the room objects: stairs, warps, doors, the
 * block and gate, the locked door, chests, coins, tool buttons, edge scrolling, the torch, basin
 * and crystal, and the sign and remark. Play builds the world once, and Run feeds more script to
 * that same running world, so state carries between calls. Each returned line answers one "status"
 * command in script order. Find, Solid and Unlocked read the live scene and the active profile
 * between runs.
 */
using System.IO;
using System.Linq;
using Core;
using Core.Collision;
using UnityEngine;
using World.Interfaces;
using Xunit;

/// <summary>
/// The rooms' objects in the western zone (data/levels/WESTERN1.txt and WESTERN2.txt), played
/// through the start program from a saved game that stands in one of its rooms.
/// </summary>
[Collection("Engine")]
public class RoomObjectTests
{
	/// <summary>
	/// Saves slot 1 standing on the tile of the zone's room (floor 0; the western zone's row 0
	/// unless given), continues it from the menu and runs the script.
	/// </summary>
	internal static string[] Play(int room, int x, int y, string script, string zone = "WESTERN", int row = 0)
	{
		// A random folder per call keeps one test's save out of the next.
		var dir = Path.Combine(Path.GetTempPath(), "room-tests", Path.GetRandomFileName());
		// The last test's update manager goes, and its entries with it.
		foreach(var updates in Object.FindObjectsOfType(typeof(Core.UpdateManager)))
			Object.Destroy(((Component)updates).gameObject);
		// Runs a frame so the destroyed update managers are gone before the menu is built again.
		Engine.Frame();
		Engine.DataPath = Path.Combine(Game.Tests.TestBed.Root, "data");
		// This first setup only brings up the menu, whose Profile Manager writes the save.
		Host.Setup(dir, false);
		var manager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();
		ProfileManager.SelectedSaveIndex = 1;
		manager.Restart();
		// For example, Play(3, 82, 16) saves room 3,0 of floor 0 with the player on tile 82,16.
		manager.ActiveProfile.CurrentRoom = new RoomVariable<Point>(zone, 0, room, row, new Point(x, y));
		manager.SaveActive(true, false);
		// Setting up again on the same folder gives a fresh menu that reads the save just written.
		Host.Setup(dir, false);
		// The first MenuAccept leaves the start page for the slots, and the second continues slot
		// 1. The 60 frames let the room load before the test's own script runs.
		return Run("frames 10\npress MenuAccept\nframes 10\npress MenuAccept\nframes 60\n" + script);
	}

	/// <summary>
	/// Runs more of the script; returns the status lines.
	/// </summary>
	static string[] Run(string script)
	{
		var output = new StringWriter();
		Assert.Equal(0, Host.Run(new StringReader(script), output));
		// Dropping empty entries removes the piece after the final newline, so element i is the
		// output of the i-th status.
		return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
	}

	static T Find<T>() where T : Object
	{
		// Single throws unless exactly one object of the type exists, so each call also checks
		// that there is only one.
		return (T)Object.FindObjectsOfType(typeof(T)).Single();
	}

	static bool Solid(Component c)
	{
		return ((RectCollider)Builder.Get(c, "_collider")).IsRegistered;
	}

	static bool Unlocked(int room, int group)
	{
		// Looks the group up in the active profile for the western zone, floor 0, row 0, which is
		// what a later visit to the room would read.
		return Profile.ActiveProfile.IsTriggerUnlocked(group, "WESTERN", 0, room, 0);
	}

	[Fact]
	public void StairsAWarpAndADoorTakeThePlayerToTheLinkedSide()
	{
		var lines = Play(0, 30, 15, "axis Horizontal -1 40\nframes 200\nstatus\naxis Vertical 1 30\nframes 200\nstatus\n"
			+ "axis Vertical 1 30\nframes 200\naxis Horizontal -1 70\naxis Vertical 1 14\nframes 200\nstatus\naxis Vertical 1 36\naxis Horizontal 1 70\nframes 100\nstatus\n");
		// The trailing space ends the tile, so "tile 30,18 " cannot match a longer coordinate such
		// as 30,180.
		Assert.Contains("floor 1 room 0,0 tile 30,18 ", lines[0]);
		Assert.Contains("floor 0 room 0,0 tile 26,16 ", lines[1]);
		Assert.Contains("floor 0 room 1,0 tile 45,22 ", lines[2]);
		Assert.Contains("floor 0 room 2,0 tile 52,19 ", lines[3]);
		Assert.Contains(7, Profile.ActiveProfile.ActiveWarps);
		Assert.True(Profile.ActiveProfile.UsedWarp.Value);
	}

	[Fact]
	public void APushedBlockOnThePadOpensTheGateWhichStaysOpenAfterLeavingAndComingBack()
	{
		Play(1, 35, 19, "");
		Assert.True(Solid(Find<Gate>()));
		// Walking right for 120 frames pushes the block onto the pad, and 30 more frames let the
		// gate open.
		Run("axis Horizontal 1 120\nframes 30\n");
		Assert.False(Solid(Find<Gate>()));
		// The pad's group is stored in the profile, and that stored group is what the return to
		// the room is checked against.
		Assert.True(Unlocked(1, 1));
		var lines = Run("axis Horizontal -1 50\nframes 90\nstatus\naxis Horizontal 1 20\nframes 90\nstatus\n");
		Assert.Contains("room 0,0", lines[0]);
		Assert.Contains("room 1,0", lines[1]);
		// Find runs after the return, so it checks the gate of the room as entered again.
		Assert.False(Solid(Find<Gate>()));
	}

	[Theory]
	[InlineData(52, "room 3,0")]
	[InlineData(56, "room 2,0 tile 66,19")]
	public void TheLockedDoorOpensOnceThePadOfItsGroupIsPressed(int x, string reached)
	{
		// From x 52 the walk right crosses group 2's pad and the player gets into room 3. From x
		// 56 the pad is missed and the player ends at 66,19 in room 2.
		var lines = Play(2, x, 19, "axis Horizontal 1 170\nframes 100\nstatus\n");
		Assert.Contains(reached, lines[0]);
		Assert.Equal(x == 52, Unlocked(2, 2));
	}

	[Theory]
	[InlineData(0, 31, 17, "mode InGame")]
	[InlineData(1, 46, 17, "mode Chest \"A map of this place!")]
	[InlineData(3, 82, 16, "mode Chest \"The fire sword!")]
	[InlineData(4, 96, 17, "mode Chest screen CardInfoScreen \"A young explorer who never turns back.\" \"Jenny\"")]
	public void HittingAChestOpensItForGoodAndGivesItsPrize(int room, int x, int y, string shown)
	{
		// Up 20 frames turns to the chest, Attack hits it, and 120 frames show the prize. A second
		// Attack and 10 frames close the prize and return to play.
		var lines = Play(room, x, y, "axis Vertical 1 20\npress Attack\nframes 120\nstatus\npress Attack\nframes 10\nstatus\n");
		Assert.Contains(shown, lines[0]);
		Assert.Contains("mode InGame", lines[1]);
		Assert.True(Profile.ActiveProfile.IsChestOpen("WESTERN", 0, new Point(room, 0)));
		var profile = Profile.ActiveProfile;
		// Each room's chest holds a different prize: 100 gold in room 0, a map in room 1, the fire
		// sword in room 3, and card 0 in the last case, room 4.
		Assert.True(room switch { 0 => profile.Gold == 100, 1 => profile.NumMaps == 1, 3 => profile.FireSwordUnlocked.Value, _ => profile.OwnedCards.Contains(0) });
	}

	[Fact]
	public void TheMoneyChestsGoldFliesToTheCounterAsCoinsLandingAsItCountsUp()
	{
		// Ten frames after the hit the counter still reads 0, while the gold is still travelling
		// as coins.
		Assert.Contains("coins 0 ", Play(0, 31, 17, "axis Vertical 1 20\npress Attack\nframes 10\nstatus\n")[0]);
		Assert.Equal(20, Object.FindObjectsOfType(Builder.Type("Coin")).Length);
		// a coin's depth goes from the chest's to the HUD counter's
		var coin = (Component)Object.FindObjectsOfType(Builder.Type("Coin"))[0];
		float z = coin.transform.position.z;
		// Steps one frame at a time, for at most 340 frames, until the first coin is destroyed, so
		// z keeps the depth from the coin's last frame.
		for(int i = 0; i < 340 && coin != null; i++)
		{
			z = coin.transform.position.z;
			Run("frames 1\n");
		}
		Assert.Equal(Services.HUD.CoinDepth, z, 1);
		// After 340 more frames the count has reached 100 and no coin is left.
		Assert.Contains("coins 100 ", Run("frames 340\nstatus\n")[0]);
		Assert.Empty(Object.FindObjectsOfType(Builder.Type("Coin")));
	}

	[Fact]
	public void TheToolButtonsShowTheSavedToolsAtTheStartAndAChestsToolAfterItsScreen()
	{
		var lines = Play(3, 82, 16, "status\naxis Vertical 1 20\npress Attack\nframes 120\npress Attack\nframes 10\nstatus\n");
		// This status runs before any input, so it shows the tools from the save.
		Assert.Contains(" tools Stick,Empty,Empty,Empty ", lines[0]);
		Assert.Contains(" tools Sword,Empty,Empty,Empty ", lines[1]);
	}

	[Fact]
	public void AnEdgeScrollAlongTheMoneyChestsRowLandsClearOfItAndThePlayerWalksOn()
	{
		// Walking left from 36,15 in room 1 scrolls into room 0 at 32,15, on its money chest's
		// row. Twenty frames down then reach 32,17.
		var lines = Play(1, 36, 15, "axis Horizontal -1 30\nframes 60\nstatus\naxis Vertical -1 20\nstatus\n");
		Assert.Contains("room 0,0 tile 32,15 ", lines[0]);
		Assert.Contains("room 0,0 tile 32,17 ", lines[1]);
	}

	[Fact]
	public void AnOpenedChestGivesNothingMore()
	{
		Play(0, 31, 17, "axis Vertical 1 20\npress Attack\nframes 40\npress Attack\nframes 40\n");
		Assert.Equal(100, Profile.ActiveProfile.Gold);
	}

	[Fact]
	public void TheGateTheBasinOpensIsTheOnlyWayToTheFireSwordsChest()
	{
		// From both rows the walk right stops at tile 79. The second Play leaves the world at
		// 72,16 for the Run that follows.
		Assert.Contains("tile 79,15 ", Play(3, 72, 15, "axis Horizontal 1 110\nstatus\n")[0]);
		Assert.Contains("tile 79,16 ", Play(3, 72, 16, "axis Horizontal 1 110\nstatus\n")[0]);
		// Walks back, lights the stick and the basin as the torch test does, then walks right
		// again. Reaching 81,16 means the gate past 79 has opened.
		var lines = Run("axis Horizontal -1 110\npress Attack\nframes 30\naxis Vertical -1 12\naxis Horizontal -1 1\npress Attack\nframes 20\n"
			+ "axis Vertical 1 20\naxis Horizontal 1 120\nstatus\n");
		Assert.Contains("tile 81,16 ", lines[0]);
	}

	[Fact]
	public void TheStickLitAtTheTorchLightsTheBasinAndAHitCrystalStaysOnForItsTime()
	{
		Play(3, 69, 16, "axis Horizontal 1 1\npress Attack\nframes 30\naxis Vertical -1 12\naxis Horizontal 1 1\npress Attack\nframes 20\n");
		// the torch at 70,16, lit from the start, lights its tile in its own (white) light
		var light = Find<global::Room>().LightMap.GetColorAt(new Point(70 - 68, 16 - 13));
		Assert.True(light.r > 0.2f && light.g > 0.2f && light.b > 0.2f);
		Assert.True(Find<FireBasin>().IsBurning);
		Assert.True(Unlocked(3, 3));
		Assert.NotEmpty((System.Collections.IList)Builder.Get(Services.SparkleManager, "sparkleCollections"));
		Run("frames 10\naxis Vertical 1 40\npress Attack\nframes 20\n");
		var crystal = Find<Crystal>();
		Assert.True(crystal.Trigger.IsActivated);
		// The crystal is off 120 frames later, so its time runs out within those frames.
		Run("frames 120\n");
		Assert.False(crystal.Trigger.IsActivated);
	}

	[Fact]
	public void FacingTheSignShowsItsMessage()
	{
		var lines = Play(0, 30, 15, "axis Horizontal -1 6\naxis Vertical -1 20\nstatus\n");
		Assert.Contains("\"West of here the path turns to stone.\"", lines[0]);
	}

	/// <summary>
	/// Facing it again, the pause menu's Reset restarts the room: the player is back where it came
	/// in, and the old room's remark goes with the room.
	/// </summary>
	[Fact]
	public void FacingTheRemarkableShowsItsRemarkOverThePlayerTillItTurnsAwayOrTheRoomGoes()
	{
		// Walks down to face the remarkable, turns up and back with 2-frame taps, and takes the
		// pause menu's fourth entry, Reset, with 120 frames for the room to restart.
		var lines = Play(0, 26, 19, "axis Vertical -1 30\nframes 10\nstatus\naxis Vertical 1 2\nframes 30\nstatus\naxis Vertical -1 2\nframes 10\nstatus\n"
			+ "press Pause\nframes 10\naxis Vertical -1 1\naxis Vertical -1 1\naxis Vertical -1 1\npress MenuAccept\nframes 120\nstatus\n");
		Assert.Contains(" tile 26,21 facing Down ", lines[0]);
		Assert.EndsWith(" mode InGame \"West of here the path turns to stone.\"", lines[0]);
		// The remark is drawn by the text mesh under the player.
		Assert.Equal("West of here the path turns to stone.", Services.Player.GetComponentInChildren<TextMesh>().text);
		Assert.EndsWith(" mode InGame", lines[1]);
		Assert.EndsWith(" mode InGame \"West of here the path turns to stone.\"", lines[2]);
		// After Reset the player is back on 26,19, where it entered, and the status line carries
		// no remark.
		Assert.Contains(" tile 26,19 ", lines[3]);
		Assert.EndsWith(" mode InGame", lines[3]);
	}
}
