/*
 * Runs the main menu from a fresh save folder and scene, feeds input scripts to Host.Run, and
 * checks the status lines. It covers moving between entries, the option values, the extras
 * screens, quitting, and the console's buy entry. Run holds the shared set-up, and its step
 * constants are reused by ScreenTests.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The main menu as the start program builds and runs it: the same builders, frames and script
/// lines as `dotnet run --project start`.
/// </summary>
[Collection("Engine")]
public class StartMenuTests
{
	/// <summary>
	/// Each step holds an axis for one frame, which moves the selection by one entry.
	/// </summary>
	internal const string Down = "axis Vertical -1 1\n", Up = "axis Vertical 1 1\n", Right = "axis Horizontal 1 1\n", Left = "axis Horizontal -1 1\n";
	/// <summary>
	/// Two Downs from Play reach Extras, the third entry of the Start page.
	/// </summary>
	internal const string Accept = "press MenuAccept\nframes 10\n", ToExtras = Down + Down + Accept;

	/// <summary>
	/// Starts the menu (optionally as the console build, with the global profile changed first),
	/// waits out the intro, runs the script and returns the status lines.
	/// </summary>
	internal static string[] Run(string script, bool console = false, System.Action<GlobalProfile> global = null)
	{
		var dir = Path.Combine(Path.GetTempPath(), "start-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		Game.Tests.TestBed.NewScene();
		UnityEngine.Engine.DataPath = Path.Combine(Game.Tests.TestBed.Root, "data");
		Host.Setup(dir, console);
		// The volume statics outlive a scene, so each run resets them to 0.5, the value the volume
		// tests step from.
		AudioManager.SoundMultiplier = MusicPlayer.MusicMultiplier = 0.5f;
		IsOuya.BoughtFullgame = false;
		if(global != null)
			global(UnityEngine.GameObject.Find("Profile Manager").GetComponent<ProfileManager>().GlobalProfile);
		var output = new StringWriter();
		// The first 10 frames wait out the intro.
		Assert.Equal(0, Host.Run(new StringReader("frames 10\n" + script), output));
		return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
	}

	[Fact]
	public void NavigatingAndAcceptingRunsTheEntrysCommand()
	{
		var lines = Run(Down + "status\n" + Accept + "status\n");
		Assert.Contains("scene Intro05 layer Start entry Options", lines[0]);
		Assert.Contains("layer Options entry Sound", lines[1]);
	}

	[Fact]
	public void GridMovesToTheNearestEntryOnThePressedSide()
	{
		var lines = Run(Accept + Right + "status\n" + Down + "status\n" + Left + "status\n" + Down + Down + "status\n" + Accept + "status\n");
		// Field 5 of "scene Intro05 layer Select entry Slot1" is the entry. Accept opens the
		// slots, Right goes to Delete1, Down to Delete2, Left to Slot2, and two Downs to Back.
		// Accept on Back returns to Play.
		Assert.Equal(new[] { "Delete1", "Delete2", "Slot2", "Back", "Play" }, lines.Select(l => l.Split(' ')[5]));
	}

	[Theory]
	[InlineData(false, false, "Back")]
	[InlineData(true, false, "Gallery")]
	[InlineData(false, true, "Times")]
	public void EntriesWithNothingToShowAreSkipped(bool gallery, bool times, string entry)
	{
		// Up from the first Extras entry lands on the last entry shown. That is Back when there is
		// neither a gallery nor a time, since a time of 0 counts as none.
		var lines = Run(ToExtras + Up + "status\n", global: g => { g.UnlockedGallery = gallery; g.FastestFireIce = times ? 100 : 0; });
		Assert.Contains("layer Extras entry " + entry, lines[0]);
	}

	[Theory]
	[InlineData("", 1, "sound 0.6 music 0.5")]
	[InlineData("", -1, "sound 0.4 music 0.5")]
	[InlineData(Down, 1, "sound 0.5 music 0.6")]
	[InlineData(Down, -1, "sound 0.5 music 0.4")]
	public void HorizontalOnAVolumeEntryStepsItsVolume(string toEntry, int dir, string volumes)
	{
		// Down and Accept open Options on Sound, and toEntry can move on to Music. Each step
		// changes the volume by 0.1.
		var lines = Run(Down + Accept + toEntry + "axis Horizontal " + dir + " 1\nstatus\n");
		Assert.Contains(volumes, lines[0]);
	}

	[Fact]
	public void TheTimeEntryTogglesThePlayTimeDisplay()
	{
		var lines = Run(Down + Accept + Down + Down + Accept + "status\n" + Accept + "status\n");
		Assert.Contains("entry Time sound 0.5 music 0.5 time on", lines[0]);
		Assert.EndsWith("time off", lines[1]);
	}

	[Theory]
	[InlineData("Gallery", "screen GalleryScreen")]
	[InlineData("Times", "screen TimesScreen")]
	public void ExtrasScreensOpenAndCloseWithMenuBack(string entry, string screen)
	{
		var lines = Run(ToExtras + Up + Accept + "status\npress MenuBack\nframes 10\nstatus\n",
			global: g => { g.UnlockedGallery = entry == "Gallery"; g.FastestAllItems = entry == "Times" ? 3725.5f : 0; });
		Assert.Contains(screen, lines[0]);
		Assert.Contains("layer Extras entry " + entry, lines[1]);
		if(entry == "Times")
			Assert.Contains("\"01:02:05.50\"", lines[0]);
	}

	[Fact]
	public void QuitEndsTheScript()
	{
		// Quit is the fourth entry. The script ends there, so its status never prints.
		Assert.Empty(Run(Down + Down + Down + Accept + "status\n"));
		Assert.True(UnityEngine.Engine.QuitRequested);
	}

	[Theory]
	[InlineData(false, false, "scene Intro05 layer Select entry Slot1")]
	[InlineData(true, false, "scene Intro05 layer Start entry Buy")]
	[InlineData(true, true, "scene Restart layer Start entry Play")]
	public void TheBuyEntryIsOnlyOnTheConsoleAndAsksTheStore(bool console, bool approve, string status)
	{
		// The approval switch is static, so it is put back in finally and later tests see
		// refusals.
		OuyaSDK.TestApprovesPurchases = approve;
		try
		{
			// On the console a joystick axis reaches Buy. Elsewhere, Right leaves Play selected
			// and Accept opens the slots. An approved buy restarts on Play.
			var lines = Run((console ? "axis Joy1 Axis 1 1 1\n" : Right) + Accept + "status\n", console);
			Assert.StartsWith(status, lines[0]);
			Assert.Equal(approve, IsOuya.BoughtFullgame);
		}
		finally
		{
			OuyaSDK.TestApprovesPurchases = false;
		}
	}

	[Fact]
	public void TheConsoleDemoStartsInItsOwnZoneAndARefusedBuyFromThePauseMenuGoesBackToTheMenu()
	{
		// The console's new game opens in DEMOB. SYS opens the pause menu, the joystick moves to
		// Buy, and a refused buy returns to the menu, marked as the demo.
		var lines = Run(Accept + Accept + "frames 60\nstatus\npress SYS\nframes 10\naxis Joy1 Axis 1 1 1\nstatus\n" + Accept + "status\n", true);
		Assert.StartsWith("scene World zone DEMOB floor 0 room 2,3", lines[0]);
		Assert.Contains("pause Start entry Buy", lines[1]);
		Assert.StartsWith("scene Intro05 layer Start entry Play", lines[2]);
		Assert.EndsWith(" demo", lines[2]);
	}
}
