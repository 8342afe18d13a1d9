using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The World scene entered from the main menu as the start program runs it (start/world.txt):
/// the player at the spawn, a room's edge, a zone door with the zone's music and its fades, the
/// main path's music from room to room, a sign, a cutscene, a light map, a torch's particles, a
/// flash and a fade, a sparkle, the camera's shake, and the HUD.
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
	const string ToRoom2 = ToEdge + "frames 60\naxis Horizontal 1 10\naxis Vertical -1 12\naxis Horizontal 1 170\nframes 120\n";
	const string ToCave = ToRoom2 + "axis Horizontal 1 150\n";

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
		Assert.StartsWith("scene World zone MAINPATH floor 0 room 0,0 tile 25,19 facing Down health 12 music  hud health 12 coins 0 tools Stick,Empty,Empty,Empty Fishbun 31,23 mode InGame", line);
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
	public void AGameContinuedInARoomEnteredByAnEdgeScrollStartsInsideThatRoom()
	{
		var dir = Path.Combine(Path.GetTempPath(), "world-tests", Path.GetRandomFileName());
		foreach(var script in new[] { Enter + ToEdge + "frames 60\nquit\n", Enter + "frames 60\n" })
		{
			Game.Tests.TestBed.NewScene();
			Host.Setup(dir, false);
			Lines(script);
		}
		Assert.Contains("room 1,0 tile 35,18 ", Lines("status\n")[0]);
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

	/// <summary>
	/// After the intro the first step's text shows, and its speaker, the left side, has come
	/// forward out of the grey.
	/// </summary>
	[Fact]
	public void ACutsceneTriggerStartsItsCutsceneOnceItsStepsAdvanceOnAcceptOrAttack()
	{
		var lines = Run(Enter + ToCave + "frames 180\naxis Vertical 1 24\naxis Horizontal 1 36\nframes 90\nstatus\n");
		var cutscene = (CutsceneController)Object.FindObjectsOfType(typeof(CutsceneController)).Single();
		Assert.True(((PackedSprite)Builder.Get(cutscene, "_leftSprite")).renderer.material.color.r > 0.95f);
		lines = lines.Concat(Lines("press MenuAccept\nframes 60\nstatus\n"
			+ "press Attack\nframes 200\nstatus\naxis Horizontal -1 30\naxis Horizontal 1 30\nframes 60\nstatus\n")).ToArray();
		Assert.EndsWith("mode Cutscene \"It is dark in here.\"", lines[0]);
		Assert.EndsWith("mode Cutscene \"Better go back to the path.\"", lines[1]);
		Assert.EndsWith("mode InGame", lines[2]);
		Assert.EndsWith("tile 23,17 facing Right health 12 music CAVE:Playing hud health 12 coins 0 tools Stick,Empty,Empty,Empty mode InGame", lines[3]);
		Assert.True(Profile.ActiveProfile.IsCutsceneWatched(20));
	}

	[Fact]
	public void TheMainPathsMusicFadesInInItsRoomsAndOutInAnother()
	{
		var lines = Run(Enter + ToRoom2 + "axis Vertical -1 60\naxis Horizontal 1 200\nframes 60\naxis Horizontal 1 6\naxis Vertical -1 40\nframes 60\nstatus\naxis Vertical -1 160\nframes 60\nstatus\n"
			+ "axis Horizontal 1 200\nstatus\nframes 100\nstatus\naxis Horizontal -1 40\nframes 10\nstatus\n");
		Assert.Contains("room 3,1 tile 69,27 facing Down health 12 music  hud", lines[0]);
		Assert.Contains("room 3,2 tile 69,40 facing Down health 12 music MAINPATH_AMB:Playing,MAINPATH:Playing hud", lines[1]);
		Assert.Contains("room 3,2 tile 85,40 facing Right health 12 music MAINPATH_AMB:Playing,MAINPATH:FadeOut hud", lines[2]);
		Assert.Contains("room 4,2 tile 86,40 facing Right health 12 music MAINPATH_AMB:Playing hud", lines[3]);
		Assert.Contains("room 4,2 tile 84,40 facing Left health 12 music MAINPATH_AMB:Playing,MAINPATH:FadeIn hud", lines[4]);
	}

	[Fact]
	public void ATorchsParticlesComeAndGoWithItsRoom()
	{
		Run(Enter + "frames 60\n");
		var emitter = Object.FindObjectsOfType(typeof(ParticleEmitter)).Cast<ParticleEmitter>().Single(e => e.name == "Torch(Clone)");
		Assert.False(emitter.emit);
		Lines(ToEdge + "frames 60\n");
		Assert.True(emitter == null);
	}

	[Fact]
	public void AFlashFallsBackAndAFadeOutDarkensTheOverlayUntilAFadeIn()
	{
		Run(Enter + "frames 60\n");
		var overlay = Services.PostProcessCamera.Overlay;
		overlay.Flash(2f, 0.1f);
		Services.PostProcessCamera.FadeOut(0.5f);
		Lines("frames 3\n");
		Assert.InRange((float)Builder.Get(overlay, "flashMix"), 0.1f, 1.9f);
		Assert.InRange(overlay.Multiplier, 0.1f, 0.9f);
		Lines("frames 60\n");
		Assert.Equal(0f, (float)Builder.Get(overlay, "flashMix"));
		Assert.Equal(0f, overlay.Multiplier);
		Services.PostProcessCamera.FadeIn(0.5f);
		Lines("frames 60\n");
		Assert.Equal(1f, overlay.Multiplier);
	}

	/// <summary>
	/// The pad's trigger is activated at once: stepping on a pad is the room objects' job.
	/// </summary>
	[Fact]
	public void APadsTriggerUnlockingSendsASparkleToTheGateItOpens()
	{
		Run(Enter + ToRoom2);
		((TriggerPad)Object.FindObjectsOfType(typeof(TriggerPad)).Single()).Trigger.Activate();
		Lines("frames 5\n");
		var sparkle = (Sparkle)Object.FindObjectsOfType(typeof(Sparkle)).Single();
		Assert.False(sparkle.HasEnded);
		Lines("frames 60\n");
		Assert.True(sparkle.HasEnded);
		var gate = (Gate)Object.FindObjectsOfType(typeof(Gate)).Single();
		Assert.Equal(gate.transform.position + new Vector3(0.5f, -0.5f), sparkle.transform.position);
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

	/// <summary>
	/// The music's zone changes: one without a target uses the trigger's own floor and room, a
	/// rooms track already fading out is left to its fade, and a zone track with a replay timer
	/// that comes back while fading out starts its timer again.
	/// </summary>
	[Fact]
	public void TheMusicFollowsZoneChangesWithoutATargetOrWhileFading()
	{
		Run(Enter + "frames 60\n");
		var music = Services.AudioManager.MusicPlayer;
		var spawn = Services.World.ActiveRoomID.Data.StaticObjects.OfType<World.Interfaces.ITransportationObject>().First(o => o.Target == null);
		music.ZoneTransitionBegin(spawn, false);
		Assert.Contains("music ITAN_AMB:FadeIn,ITAN:FadeIn ", Lines("frames 10\nstatus\n")[0]);

		music.ZoneChange("MAINPATH", 1, new Core.Point(3, 2));
		Lines("frames 200\n");
		music.ZoneChange("CAVE", 1, Core.Point.Zero);
		music.ZoneChange("CAVE", 1, Core.Point.Zero);
		Assert.Contains("music CAVE:Playing ", Lines("frames 300\nstatus\n")[0]);

		music.ZoneChange("ITAN", 1, Core.Point.Zero);
		Lines("frames 200\n");
		music.ZoneChange("CAVE", 1, Core.Point.Zero);
		Lines("frames 10\n");
		music.ZoneChange("ITAN", 1, Core.Point.Zero);
		Lines("frames 200\n");
		Assert.True(((Coroutines.ICoroutineID)Builder.Get(music.Tracks["ITAN"], "timeoutCoroutine")).Active);
	}

	/// <summary>
	/// A level file that can't be read is logged, and the world is built from the level files.
	/// </summary>
	[Fact]
	public void AnUnreadableLevelFileLeavesTheWorldOfTheLevelFiles()
	{
		Host.Level = Path.Combine(Path.GetTempPath(), "world-tests", "none", "CAVE1.txt");
		try
		{
			Assert.Contains("zone MAINPATH floor 0 room 0,0 tile 25,19 ", Run(Enter + "frames 60\nstatus\n")[0]);
		}
		finally
		{
			Host.Level = null;
		}
	}

	/// <summary>
	/// The demo room's water mesh moves by its offset when the room first fades in, and no further
	/// when the room starts over.
	/// </summary>
	[Fact]
	public void TheDemoRoomsWaterMeshMovesOnceHoweverOftenItsRoomFadesIn()
	{
		Host.Level = Path.Combine(Game.Tests.TestBed.Root, "data", "levels", "DEMOB1.txt");
		try
		{
			Run(Enter + "frames 60\n");
			var mesh = GameObject.Find("FxMesh3-5").transform;
			Assert.Equal(-0.4f, mesh.localPosition.y, 3);
			Services.World.RestartRoom(true);
			Lines("frames 200\n");
			Assert.Equal(-0.4f, mesh.localPosition.y, 3);
		}
		finally
		{
			Host.Level = null;
		}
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
		Assert.Equal(Profile.ActiveProfile.PaperPieces, Services.HUD.Paper);
		Assert.EndsWith("\"00:00:02\"", line);
		Profile.ActiveProfile.Gold = 12;
		Services.HUD.GetCoins();
		Assert.Contains("hud health 12 coins 12", Lines("frames 180\nstatus\n")[0]);
	}
}
