/*
 * Checks the screens over play and the menu: the pause menu's pages, Reset and Quit, the card
 * screens, the map, and the tip button. World reaches a new game through StartMenuTests.Run,
 * changes the live profile, and then runs the test's script on the same host. The Down, Accept and
 * other shared steps come from StartMenuTests. Status lines come back in script order.
 */
using System.IO;
using Xunit;
using static StartMenuTests;

/// <summary>
/// The screens over the game and the menu, as the start program runs them: the pause menu, the
/// map, the cards and Tippsie's tips.
/// </summary>
[Collection("Engine")]
public class ScreenTests
{
	/// <summary>
	/// Pause waits 10 frames for the menu to open, while the map and tip toggles wait 2.
	/// </summary>
	const string Pause = "press Pause\nframes 10\n", Map = "press Map\nframes 2\n", Tippsie = "press Tippsie\nframes 2\n";

	/// <summary>
	/// Enters the world on the first slot's new game, changes the profile, runs the script and
	/// returns its status lines. A pause menu left open is closed, as its static flag stops the
	/// next world's play time.
	/// </summary>
	static string[] World(string script, System.Action<Profile> setup = null)
	{
		// Accepting twice takes Play and then slot 1, which starts a new game in Run's fresh save
		// folder.
		Run(Accept + Accept + "frames 60\n");
		// The change is applied once the world is up, so it acts on the live profile before the
		// script runs.
		if(setup != null)
			setup(Profile.ActiveProfile);
		var output = new StringWriter();
		Assert.Equal(0, Host.Run(new StringReader(script), output));
		if(PauseMenuController.IsShowing)
			PauseMenuController.Hide();
		return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
	}

	[Fact]
	public void PauseOpensTheMenuWhosePagesSetVolumesAndTimeAndPauseClosesIt()
	{
		// Right on Sound steps it from 0.5 to 0.6, Left on Music steps it from 0.5 to 0.4, and
		// Accept on Time turns the clock on. Pause then returns to the Start page, and Pause again
		// closes the menu. After the walk the clock reads one second.
		var lines = World(Pause + "status\n" + Down + Down + Accept + "axis Horizontal 1 1\n" + Down + "axis Horizontal -1 1\n" + Down + Accept
			+ "status\n" + Pause + "status\n" + Pause + "axis Horizontal 1 20\nstatus\n");
		Assert.Contains("mode InMenu pause Start entry Resume sound 0.5 music 0.5", lines[0]);
		Assert.Contains("pause Options entry Time sound 0.6 music 0.4", lines[1]);
		Assert.True(GlobalProfile.Instance.DisplayTime);
		Assert.Contains("pause Start entry Options", lines[2]);
		Assert.Contains("tile 26,19 facing Right", lines[3]);
		Assert.EndsWith("mode InGame \"00:00:01\"", lines[3]);
	}

	[Theory]
	[InlineData(true, "")]
	[InlineData(false, "press Tippsie\nframes 2\n")]
	public void PauseIsRefusedWhileAPauseLockIsHeldOrOutsideTheGame(bool locked, string before)
	{
		// The locked case holds a pause lock, and the other opens the tip first, so Pause comes
		// outside plain play. Either way no pause page appears.
		var lines = World(before + Pause + "status\n", p => { if(locked) PauseMenuController.LockPausing("info"); });
		Assert.DoesNotContain(" pause ", lines[0]);
	}

	[Theory]
	[InlineData(false, 0, "mode InGame")]
	[InlineData(true, 1, "pause Start entry Reset")]
	public void ResetRestartsTheRoomButNotInABossFight(bool boss, int tileFrom, string mode)
	{
		// Three Downs from Resume reach Reset. With IgnoreRestartRoom set, the player stays where
		// the walk ended and the menu stays open on Reset.
		var lines = World("status\naxis Horizontal 1 20\nstatus\n" + Pause + Down + Down + Down + "press MenuAccept\nframes 120\nstatus\n",
			p => Services.Player.IgnoreRestartRoom = boss);
		var tile = new System.Text.RegularExpressions.Regex("tile [0-9,]+");
		// The walk has to change the tile, or the next check could not tell a reset from staying
		// put.
		Assert.NotEqual(tile.Match(lines[0]).Value, tile.Match(lines[1]).Value);
		Assert.Equal(tile.Match(lines[tileFrom]).Value, tile.Match(lines[2]).Value);
		Assert.Contains(mode, lines[2]);
	}

	[Fact]
	public void QuitSavesAndGoesBackToTheMainMenu()
	{
		// Four Downs reach Quit. The gold of 7 marks the profile so the written save can be
		// checked for it.
		var lines = World(Pause + Down + Down + Down + Down + Accept + "status\n", p => p.Gold = 7);
		Assert.StartsWith("scene Intro05 layer Start", lines[0]);
		// Reads the first file named save1 under the persistent data folder, which is XML.
		Assert.Contains("<Gold>7</Gold>", File.ReadAllText(Directory.GetFiles(UnityEngine.Application.persistentDataPath, "save1*", SearchOption.AllDirectories)[0]));
	}

	[Fact]
	public void ThePauseMenusCardsShowTheOwnedCardsAndGoBackToThePage()
	{
		// One Down from Resume selects Cards. Card 1 is unlocked on the global profile so the
		// screen has a card to show.
		var lines = World(Pause + Down + Accept + "status\npress MenuBack\nframes 10\nstatus\n", p => GlobalProfile.Instance.UnlockCard(1));
		Assert.Contains("screen CardInfoScreen", lines[0]);
		Assert.Contains("\"Turnip\"", lines[0]);
		Assert.Contains("pause Start entry Cards", lines[1]);
	}

	[Fact]
	public void TheMainMenusCardsBrowseTheOwnedCardsAndCloseOnMenuBack()
	{
		// With two cards owned, Right moves to the second, shown as 2/2, and MenuBack returns to
		// the Extras layer on Cards.
		var lines = Run(ToExtras + Up + Accept + "status\n" + Right + "status\npress MenuBack\nframes 10\nstatus\n",
			global: g => { g.UnlockCard(1); g.UnlockCard(0); });
		Assert.Contains("screen CardsScreen", lines[0]);
		Assert.Contains("\"Jenny\"", lines[0]);
		Assert.EndsWith("\"2/2\"", lines[1]);
		Assert.Contains("layer Extras entry Cards", lines[2]);
	}

	[Fact]
	public void TheMapShowsTheExploredRoomsAndThePlayersRoomAndCloses()
	{
		// With one map and MAINPATH's room 2,0 explored, the walk right and back lists rooms 0,0
		// to 2,0. The star sits on 0,0, where the player ends.
		var lines = World("axis Vertical 1 15\naxis Horizontal 1 150\nframes 120\naxis Horizontal -1 60\nframes 120\n" + Map + "status\n" + Map + "status\n",
			p => { p.NumMaps = 1; p.ExploreRoomPart("MAINPATH", 0, 2, 0); });
		Assert.EndsWith("mode Map map 0,0* 1,0 2,0", lines[0]);
		Assert.EndsWith("mode InGame", lines[1]);
	}

	[Theory]
	[InlineData(0, "")]
	[InlineData(1, Tippsie)]
	public void TheMapStaysShutWithoutAMapOrWhileTippsieTalks(int maps, string before)
	{
		// Without a map, or with the tip open, Map does not switch to the map mode.
		var lines = World(before + Map + "status\n", p => p.NumMaps = maps);
		Assert.DoesNotContain("mode Map", lines[0]);
	}

	/// <summary>
	/// Up from the spawn into the zone door to the tutorial and down into its door back: entering
	/// and leaving it are recorded, and Tippsie's tip follows.
	/// </summary>
	[Fact]
	public void EnteringAndLeavingTheTutorialChangeTippsiesTip()
	{
		// Each tip is read with the button and closed again before walking on. The walk up enters
		// the tutorial zone, and the walk down leaves it.
		var lines = World(Tippsie + "status\n" + Tippsie + "axis Vertical 1 80\nframes 200\n" + Tippsie + "status\n" + Tippsie
			+ "axis Vertical -1 150\nframes 200\n" + Tippsie + "status\n");
		Assert.EndsWith("\"Let's try the cave up ahead first.|It should teach us a thing or two.\"", lines[0]);
		Assert.Contains("zone TUTORIAL ", lines[1]);
		Assert.EndsWith("\"Keep going through this cave.|There has to be a way out.\"", lines[1]);
		Assert.EndsWith("\"Follow the path to the castle.\"", lines[2]);
	}

	[Theory]
	[InlineData(false, "Let's try the cave up ahead first.|It should teach us a thing or two.")]
	[InlineData(true, "Follow the path to the castle.")]
	public void TheTippsieButtonShowsTheTipForTheProgressAndClosesAgain(bool tutorialDone, string tip)
	{
		// Both tutorial flags get the same progress, so the tip depends only on whether the
		// tutorial is done. The script then opens and closes the tip twice.
		var lines = World(Tippsie + "status\n" + Tippsie + "status\n" + Tippsie + Tippsie, p => p.EnteredTutorial = p.CompletedTutorial = new Profile.Progress(tutorialDone));
		Assert.EndsWith("mode Menu \"" + tip + "\"", lines[0]);
		Assert.EndsWith("mode InGame", lines[1]);
		// closing lets go of the button, which the player alone keeps after twice
		var input = typeof(Input.Manager).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Assert.Single((System.Collections.IList)((System.Collections.IDictionary)Builder.Get(input, "listeners"))["Tippsie"]);
	}
}
