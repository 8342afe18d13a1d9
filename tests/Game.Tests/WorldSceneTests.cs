using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The World scene entered from the main menu as the start program runs it (start/world.txt):
/// the player at the spawn, a room's edge, a zone door with the zone's music and its fades, a
/// sign, a cutscene, a light map, the camera's shake, and the HUD.
/// </summary>
[Collection("Engine")]
public class WorldSceneTests : System.IDisposable
{
	/// <summary>
	/// Play, the first save slot, then the Load and World scenes.
	/// </summary>
	const string Enter = "frames 10\npress MenuAccept\nframes 10\npress MenuAccept\nframes 10\n";
	/// <summary>
	/// From the spawn up a tile and right into the edge of room 0,0.
	/// </summary>
	const string ToEdge = "axis Vertical 1 12\naxis Horizontal 1 100\n";
	const string ToCave = ToEdge + "frames 60\naxis Horizontal 1 10\naxis Vertical -1 12\naxis Horizontal 1 170\nframes 120\naxis Horizontal 1 150\n";

	/// <summary>
	/// Starts the menu with a fresh save folder, lets the global profile be changed, and runs the
	/// script; returns the status lines.
	/// </summary>
	static string[] Run(string script, System.Action<GlobalProfile> global = null)
	{
		var dir = Path.Combine(Path.GetTempPath(), "world-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		Game.Tests.TestBed.NewScene();
		Host.Setup(dir, false);
		if(global != null)
			global(GameObject.Find("Profile Manager").GetComponent<ProfileManager>().GlobalProfile);
		return Lines(script);
	}

	/// <summary>
	/// Ends the world, so that the next test class finds none.
	/// </summary>
	public void Dispose()
	{
		Game.Tests.TestBed.NewScene();
	}

	static string[] Lines(string script)
	{
		var output = new StringWriter();
		Assert.Equal(0, Host.Run(new StringReader(script), output));
		return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
	}

	[Fact]
	public void EnteringTheWorldPutsThePlayerAtTheSpawn()
	{
		var line = Run(Enter + "frames 60\nstatus\n")[0];
		Assert.StartsWith("scene World zone MAINPATH floor 0 room 0,0 tile 25,19 facing Down health 12 music  hud health 12 coins 0 mode InGame", line);
	}

	[Fact]
	public void WalkingIntoARoomsEdgeSlidesPlayerAndCameraIntoTheNextRoom()
	{
		Run(Enter + ToEdge);
		Assert.True(Services.World.TransitionActive);
		float before = Services.WorldCamera.transform.position.x;
		Lines("frames 15\n");
		float slid = Services.WorldCamera.transform.position.x;
		var line = Lines("frames 60\nstatus\n")[0];
		Assert.Contains("room 1,0 tile 35,18", line);
		Assert.False(Services.World.TransitionActive);
		Assert.InRange(slid, before + 0.1f, Services.WorldCamera.transform.position.x - 0.1f);
		Assert.True(Services.WorldCamera.transform.position.x > 34f);
		Assert.Single(Object.FindObjectsOfType(typeof(global::Room)));
	}

	[Fact]
	public void AZoneDoorFadesToTheCaveWithItsMusicWhereASignSpeaksWhileFacedAndBackBesideTheDoor()
	{
		var line = Run(Enter + ToCave + "frames 60\nstatus\n")[0];
		Assert.Contains("zone MAINPATH floor 0 room 2,0 tile 63,19 facing Right health 12 music CAVE:FadeIn", line);
		Assert.InRange(Services.Player.Animator.Alpha, 0f, 0.99f);
		Assert.InRange(Services.WorldCamera.Curtains.Left.localScale.x, 0.01f, (float)Builder.Get(Services.WorldCamera.Curtains, "targetWidth") - 0.01f);
		var lines = new[] { line }.Concat(Lines("frames 120\nstatus\naxis Horizontal -1 20\nframes 60\nstatus\nframes 200\nstatus\n")).ToArray();
		Assert.Contains("zone CAVE floor 0 room 0,0 tile 21,19 facing Right health 12 music CAVE:Playing", lines[1]);
		Assert.EndsWith("mode InGame \"Mind the dark.\"", lines[1]);
		Assert.Contains("zone CAVE floor 0 room 0,0 tile 21,19 facing Left health 12 music CAVE:FadeOut", lines[2]);
		Assert.EndsWith("mode InGame", lines[2]);
		Assert.Contains("zone MAINPATH floor 0 room 2,0 tile 63,19 facing Left health 12 music  hud", lines[3]);
		Assert.Equal(1f, Services.Player.Animator.Alpha);
	}

	[Fact]
	public void ACutsceneTriggerStartsItsCutsceneOnceItsStepsAdvanceOnAcceptOrAttack()
	{
		var lines = Run(Enter + ToCave + "frames 180\naxis Vertical 1 24\naxis Horizontal 1 36\nframes 90\nstatus\npress MenuAccept\nframes 60\nstatus\n"
			+ "press Attack\nframes 200\nstatus\naxis Horizontal -1 30\naxis Horizontal 1 30\nframes 60\nstatus\n");
		Assert.EndsWith("mode Cutscene \"It is dark in here.\"", lines[0]);
		Assert.EndsWith("mode Cutscene \"Better go back to the path.\"", lines[1]);
		Assert.EndsWith("mode InGame", lines[2]);
		Assert.EndsWith("tile 23,17 facing Right health 12 music CAVE:Playing hud health 12 coins 0 mode InGame", lines[3]);
		Assert.True(Profile.ActiveProfile.IsCutsceneWatched(20));
	}

	[Fact]
	public void TheRoomsLightMapIsLitAroundItsLightSourceOnly()
	{
		Run(Enter + ToCave + "frames 180\n");
		var map = ((global::Room)Object.FindObjectsOfType(typeof(global::Room)).Single()).LightMap;
		Assert.True(map.GetColorAt(new Core.Point(11, 8)).r > 0.5f);
		Assert.True(map.GetColorAt(new Core.Point(10, 8)).r > 0f);
		Assert.Equal(Color.black, map.GetColorAt(new Core.Point(2, 2)));
	}

	[Fact]
	public void AnImpactShakesTheCameraUntilItsStrengthIsSpent()
	{
		Run(Enter + "frames 60\n");
		var still = Services.WorldCamera.transform.position;
		Services.CameraEffects.Impact(0.5f, 1f);
		Lines("frames 2\n");
		Assert.NotEqual(still, Services.WorldCamera.transform.position);
		Lines("frames 60\n");
		Assert.Equal(still, Services.WorldCamera.transform.position);
	}

	[Fact]
	public void TheHudShowsHealthCoinsAndThePlayTimeWhenDisplayTimeIsOn()
	{
		var line = Run(Enter + "frames 120\nstatus\n", g => g.DisplayTime = true)[0];
		Assert.Contains("hud health 12 coins 0", line);
		Assert.EndsWith("\"00:00:02\"", line);
		Profile.ActiveProfile.Gold = 12;
		Services.HUD.GetCoins();
		Assert.Contains("hud health 12 coins 12", Lines("frames 180\nstatus\n")[0]);
	}
}
