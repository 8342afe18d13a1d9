using System.IO;
using Core;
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
	/// Saves slot 1 standing on the tile of the western zone's room (floor 0, row 0), set up as
	/// asked, continues it from the menu, runs the script and returns the status lines.
	/// </summary>
	static string[] Play(int room, int x, int y, string script, System.Action<Profile> setup = null)
	{
		var dir = "/tmp/ro/rsave";
		Engine.DataPath = Path.Combine(Game.Tests.TestBed.Root, "data");
		Host.Setup(dir, false);
		var manager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();
		ProfileManager.SelectedSaveIndex = 1;
		manager.Restart();
		manager.ActiveProfile.CurrentRoom = new RoomVariable<Point>("WESTERN", 0, room, 0, new Point(x, y));
		if(setup != null)
			setup(manager.ActiveProfile);
		manager.SaveActive(true, false);
		Host.Setup(dir, false);
		var output = new StringWriter();
		var err = new StringWriter(); System.Console.SetError(err); var rc = Host.Run(new StringReader("frames 10\npress MenuAccept\nframes 10\npress MenuAccept\nframes 60\n" + script), output); File.WriteAllText("/tmp/ro/err.txt", err.ToString()); Assert.Equal(0, rc);
		return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
	}

	[Fact]
	public void Explore()
	{
		var lines = Play(1, 35, 19, File.ReadAllText("/tmp/ro/script.txt"));
		System.IO.File.WriteAllLines("/tmp/ro/explore.txt", lines);
		foreach (var g in Object.FindObjectsOfType(typeof(Gate))) File.AppendAllText("/tmp/ro/explore.txt", "gate " + ((Gate)g).transform.position + " solid " + ((Core.Collision.RectCollider)Builder.Get(g, "_collider")).IsRegistered + " unlocked " + Profile.ActiveProfile.IsTriggerUnlocked(1, "WESTERN", 0, 1, 0) + "\n");
		foreach (var sign in Object.FindObjectsOfType(typeof(Sign))) File.AppendAllText("/tmp/ro/explore.txt", "sign " + ((Sign)sign).transform.position + " read " + Builder.Get(sign, "isRead") + " bubble " + ((SpeechBubble)Builder.Get(sign, "speechBubble")).gameObject.active + " text " + ((TextMesh)Builder.Get(Builder.Get(sign, "speechBubble"), "_text")).text + " player " + Services.Player.Character.Center + "\n");
	}
}
