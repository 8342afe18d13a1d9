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
public class ProfileTests
{
	const string Accept = "press MenuAccept\nframes 10\n", ToSlots = "frames 10\n" + Accept;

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
	/// Starts the program on the save folder, runs the script and returns the status lines.
	/// </summary>
	static string[] Run(string dir, string script)
	{
		Engine.DataPath = Path.Combine(Game.Tests.TestBed.Root, "data");
		Host.Setup(dir, false);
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
		Manager.Restart();
		Manager.ActiveProfile.CurrentRoom = new RoomVariable<Point>("MAINPATH", 0, 0, 0, new Point(8, 6));
		setup(Manager.ActiveProfile);
		Manager.SaveActive(true, false);
		var file = SaveFile(Application.persistentDataPath, Manager.ActiveProfile.File);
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
		Assert.Contains("layer Select entry Slot1 save1 Fire,Heart1,Heart2,Ittle,01:02:05 save2 empty save3 Heart1,Ittle,1d:1:1 ", lines[0]);
	}

	[Fact]
	public void DeletingASlotRemovesItsFileAndShowsItEmpty()
	{
		var dir = NewDir();
		Run(dir, "");
		Save(2, 0, p => { });
		var lines = Run(dir, ToSlots + "status\naxis Horizontal 1 1\naxis Vertical -1 1\n" + Accept + "status\n");
		Assert.Contains("save2 Heart1,Ittle,00:00:00 ", lines[0]);
		Assert.Contains("entry Delete2 save1 empty save2 empty save3 empty ", lines[1]);
		Assert.False(File.Exists(SaveFile(dir, "save2.ittlesave")));
	}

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
		Manager.Restart();
		Assert.False(Manager.SuccessfulLoad);
	}
}
