/*
 * Checks save slots, new and continued games, and saving by starting the program on a fresh
 * temporary folder and reading the space-separated status lines its script prints. Run calls
 * Dispose first, so a test can start the program several times on one folder and each run begins
 * from a clean scene. Save writes a slot through the live ProfileManager and then patches its
 * SecondsPlayed, so a test can place saves on disk and read them back on the slot page in the next
 * Run. As an IDisposable test class, Dispose also runs once after each test.
 */
using System.IO;
using Core;
using UnityEngine;
using World.Interfaces;
using Xunit;

/// <summary>
/// Save slots, new and continued games, and saving, through the start program's builders and
/// script lines, on a save folder of the test's own.
/// </summary>
[Collection("Engine")]
public class ProfileTests : System.IDisposable
{
	/// <summary>
	/// ToSlots reaches the slot page, which status reports as layer Select. NewGame accepts once
	/// more there, on slot 1.
	/// </summary>
	const string Accept = "press MenuAccept\nframes 10\n", ToSlots = "frames 10\n" + Accept, NewGame = ToSlots + "press MenuAccept\n";

	static string NewDir()
	{
		var dir = Path.Combine(Path.GetTempPath(), "profile-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	static string SaveFile(string dir, string name)
	{
		return Path.Combine(dir, "IttleDew", name);
	}

	static ProfileManager Manager
	{
		get { return GameObject.Find("Profile Manager").GetComponent<ProfileManager>(); }
	}

	/// <summary>
	/// Ends the scene, a world as the pause menu's quit takes it: the player before the input
	/// manager that it unbinds from.
	/// </summary>
	public void Dispose()
	{
		foreach(var name in new[] { "Services", "Rendering", "Player(Clone)" })
			Object.Destroy(GameObject.Find(name));
		// The frame lets the destroys take effect before the scene is replaced.
		Engine.Frame();
		Game.Tests.TestBed.NewScene();
	}

	/// <summary>
	/// Ends the last scene, starts the program on the save folder, runs the script and
	/// returns the status lines.
	/// </summary>
	string[] Run(string dir, string script, System.Action before = null)
	{
		Dispose();
		Host.Setup(dir, false);
		// before runs after Setup but ahead of the script, so it can change the manager's state
		// for this run.
		if(before != null)
			before();
		var output = new StringWriter();
		Assert.Equal(0, Host.Run(new StringReader(script), output));
		return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Writes a save of the slot through the manager, as the game saves, after setting it up.
	/// </summary>
	static void Save(int slot, float seconds, System.Action<Profile> setup)
	{
		ProfileManager.SelectedSaveIndex = slot;
		// Restart loads the selected slot into ActiveProfile, which the setup then changes before
		// the save.
		Manager.Restart();
		Manager.ActiveProfile.CurrentRoom = new RoomVariable<Point>("MAINPATH", 0, 0, 0, new Point(8, 6));
		setup(Manager.ActiveProfile);
		Manager.SaveActive(true, false);
		var file = SaveFile(Application.persistentDataPath, Manager.ActiveProfile.File);
		// The replace matches only a zero play time in the saved text; any other text leaves the
		// file unchanged.
		File.WriteAllText(file, File.ReadAllText(file).Replace("<SecondsPlayed>0</SecondsPlayed>", "<SecondsPlayed>" + seconds + "</SecondsPlayed>"));
	}

	[Fact]
	public void TheSlotPageShowsProgressAndPlayTimeOfTheSavesOnDisk()
	{
		var dir = NewDir();
		Run(dir, "");
		Save(1, 3725, p => { p.PaperPieces = 7; p.FireSwordUnlocked = new Profile.Progress(true, 10); });
		Save(3, 90061, p => { });
		var lines = Run(dir, ToSlots + "status\n");
		// 3725 seconds is 1h 2m 5s, shown as 01:02:05. 90061 is 86400+3600+60+1, shown as 1d:1:1.
		// Slot 2 has no file and shows empty.
		Assert.Contains("layer Select entry Slot1 save1 Fire,Heart1,Heart2,Ittle,01:02:05 save2 empty save3 Heart1,Ittle,1d:1:1 ", lines[0]);
	}

	[Fact]
	public void DeletingASlotRemovesItsFileAndShowsItEmpty()
	{
		var dir = NewDir();
		Run(dir, "");
		Save(2, 0, p => { });
		// One step right and one down from Slot1 selects Delete2, and accepting it deletes slot 2.
		var lines = Run(dir, ToSlots + "status\naxis Horizontal 1 1\naxis Vertical -1 1\n" + Accept + "status\n");
		Assert.Contains("save2 Heart1,Ittle,00:00:00 ", lines[0]);
		Assert.Contains("entry Delete2 save1 empty save2 empty save3 empty ", lines[1]);
		Assert.False(File.Exists(SaveFile(dir, "save2.ittlesave")));
	}

	/// <summary>
	/// The first save is well formed but of another version. The second is cut-off XML. Both must
	/// read as empty.
	/// </summary>
	[Theory]
	[InlineData("<IttleSave><Profile><Version>Version18</Version></Profile></IttleSave>")]
	[InlineData("<IttleSave><Profile><Version>Version19</Version>")]
	public void ASaveOfAnotherVersionOrABrokenOneIsNotLoaded(string content)
	{
		var dir = NewDir();
		Directory.CreateDirectory(Path.Combine(dir, "IttleDew"));
		File.WriteAllText(SaveFile(dir, "save1.ittlesave"), content);
		var lines = Run(dir, ToSlots + "status\n");
		Assert.Contains("save1 empty ", lines[0]);
		ProfileManager.SelectedSaveIndex = 1;
		// Loading the slot directly must also fail, not just the slot page's reading of it.
		Manager.Restart();
		Assert.False(Manager.SuccessfulLoad);
	}

	[Fact]
	public void StartingANewGameGoesThroughLoadToTheWorldWithAFreshProfile()
	{
		// Right after the choice, the scene is Load. Five frames later it is World at the spawn.
		var lines = Run(NewDir(), NewGame + "status\nframes 5\nstatus\n");
		Assert.Equal("scene Load", lines[0]);
		Assert.StartsWith("scene World zone MAINPATH floor 0 room 0,0 tile 25,19 ", lines[1]);
		Assert.Equal(1, Manager.ActiveProfile.Number);
		// No file exists for the new slot, so the load is not counted as successful.
		Assert.False(Manager.SuccessfulLoad);
	}

	[Fact]
	public void ContinuingASavedGameStartsInTheSavedRoom()
	{
		var dir = NewDir();
		Run(dir, "");
		// The saved room 1,0 and tile 40,19 must be where continuing on slot 1 puts the player.
		Save(1, 0, p => p.CurrentRoom = new RoomVariable<Point>("MAINPATH", 0, 1, 0, new Point(40, 19)));
		var lines = Run(dir, NewGame + "frames 5\nstatus\n");
		Assert.Contains(" room 1,0 tile 40,19 ", lines[0]);
		Assert.True(Manager.SuccessfulLoad);
	}

	[Theory]
	[InlineData("quit\n")]
	[InlineData("press Pause\nframes 10\naxis Vertical -1 1\naxis Vertical -1 1\naxis Vertical -1 1\naxis Vertical -1 1\npress MenuAccept\nframes 10\n")]
	public void TheActiveProfileIsSavedWhenTheGameOrThePauseMenuQuits(string quit)
	{
		var dir = NewDir();
		// At 60 frames a second, 70 frames is just over one second and shows as 00:00:01.
		Run(dir, NewGame + "frames 70\n" + quit);
		var lines = Run(dir, ToSlots + "status\n");
		Assert.Contains("save1 Heart1,Ittle,00:00:01 save2 empty ", lines[0]);
	}

	[Fact]
	public void TheGlobalProfileIsKeptAcrossRuns()
	{
		var dir = NewDir();
		// These global settings are changed during the first run and must be saved when it quits.
		Run(dir, NewGame + "frames 5\nquit\n", () =>
		{
			var g = Manager.GlobalProfile;
			g.DisplayTime = g.UnlockedGallery = true;
			g.FastestFireIce = 100;
			g.UnlockCard(9);
			g.UnlockAchivement(Achivement.Wanderer);
			AudioManager.SoundMultiplier = 0.3f;
			MusicPlayer.MusicMultiplier = 0.7f;
		});
		// The in-memory values and achievements are reset, so the second run can only report what
		// was written to disk.
		AudioManager.SoundMultiplier = MusicPlayer.MusicMultiplier = 1;
		Steamworks.SteamInterface.Stats.Achievements.Clear();
		var lines = Run(dir, "status\n");
		Assert.Contains("sound 0.3 music 0.7 time on", lines[0]);
		var global = Manager.GlobalProfile;
		Assert.Equal(new[] { 9 }, global.OwnedCards);
		Assert.True(global.UnlockedGallery);
		Assert.Equal(100, global.FastestFireIce);
		Assert.Contains("Wanderer", Steamworks.SteamInterface.Stats.Achievements);
	}

	[Fact]
	public void PlayTimeCountsWhilePlayingButNotWhilePaused()
	{
		Run(NewDir(), NewGame + "frames 5\n");
		float start = Manager.ActiveProfile.SecondsPlayed;
		Host.Run(new StringReader("frames 60\n"), TextWriter.Null);
		// 60 frames add one second, compared to three decimal places.
		Assert.Equal(1f, Manager.ActiveProfile.SecondsPlayed - start, 3);
		Host.Run(new StringReader("press Pause\nframes 10\n"), TextWriter.Null);
		start = Manager.ActiveProfile.SecondsPlayed;
		Host.Run(new StringReader("frames 60\n"), TextWriter.Null);
		// While paused, the same 60 frames add no play time.
		Assert.Equal(start, Manager.ActiveProfile.SecondsPlayed);
		Host.Run(new StringReader("press Pause\nframes 10\n"), TextWriter.Null);
	}
}
