using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The player in the first room of the shipped level, entered from the menu as the start program
/// does: spawn 25,19, a push block at 27,19, a torch at 23,19, a wall tile at 24,16 and a fishbun
/// at 32,24 that walks at the player and reaches it after about 410 frames.
/// </summary>
[Collection("Engine")]
public class PlayerTests
{
	const string Right = "axis Horizontal 1 ", Left = "axis Horizontal -1 ", Up = "axis Vertical 1 ", Down = "axis Vertical -1 ";

	/// <summary>
	/// Enters the world on a new save, lets the test change the profile or the player (give it
	/// tools), runs the script and returns its status lines.
	/// </summary>
	static string[] Run(string script, System.Action<Profile> profile = null)
	{
		var dir = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		Engine.DataPath = Path.Combine(Game.Tests.TestBed.Root, "data");
		Host.Setup(dir, false);
		var output = new StringWriter();
		Assert.Equal(0, Host.Run(new StringReader("frames 10\npress MenuAccept\nframes 10\npress MenuAccept\nframes 60\n"), output));
		if(profile != null)
			profile(Profile.ActiveProfile);
		Assert.Equal(0, Host.Run(new StringReader(script), output));
		return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
	}

	static PushBlock Block { get { return (PushBlock)Object.FindObjectsOfType(typeof(PushBlock)).Single(); } }
	static Enemy Fishbun { get { return (Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single(); } }

	[Fact]
	public void WalkingIsStoppedBySolidObjects()
	{
		var lines = Run(Right + "30\nstatus\n" + Left + "60\nstatus\n");
		Assert.Contains("tile 26,19 facing Right health 12", lines[0]);
		Assert.Contains("tile 24,19 facing Left", lines[1]);
	}

	[Fact]
	public void AWallTileStopsThePlayer()
	{
		Assert.Contains("tile 24,17", Run(Left + "60\n" + Up + "60\nstatus\n")[0]);
	}

	[Fact]
	public void LeaningOnABlockForThePushWaitTimePushesItOneTile()
	{
		Run(Right + "100\nframes 30\n");
		Assert.Equal(28, Block.transform.position.x);
	}

	[Fact]
	public void TheStickSwingHitsAnEnemy()
	{
		var lines = Run("frames 360\n" + Right + "1\n" + string.Concat(Enumerable.Repeat("press Attack\nframes 28\n", 4)) + "status\n");
		Assert.False(Fishbun.IsAlive);
		Assert.Contains("health 12", lines[0]);
	}

	/// <summary>
	/// The fishbun the stick kills drops a heart (the seeded random's first draw), which heals four
	/// quarters when the player walks onto it.
	/// </summary>
	[Fact]
	public void AHeartPickedUpHeals()
	{
		var lines = Run("frames 360\n" + Right + "1\n" + string.Concat(Enumerable.Repeat("press Attack\nframes 28\n", 4)) + "frames 60\n" + Down + "12\n" + Right + "12\nstatus\n",
			p => Services.Player.SetHealth(5));
		Assert.Contains("health 9", lines[0]);
	}

	[Fact]
	public void TheFireSwordLightsATorch()
	{
		Run(Left + "60\npress Attack\nframes 30\n", p => p.FireSwordUnlocked = new Profile.Progress(true));
		var torch = Object.FindObjectsOfType(typeof(Services).Assembly.GetType("Torch")).Single();
		Assert.True((bool)torch.GetType().GetProperty("IsBurning").GetValue(torch));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheIceWandFreezesABlockOnceTheProfileHasIt(bool unlocked)
	{
		Run(Right + "1\npress IceWand\nframes 150\n", p => p.IceWandUnlocked = new Profile.Progress(unlocked));
		Assert.Equal(unlocked, Block.GetComponentInChildren<Pushable>().IsFrozen);
	}

	[Fact]
	public void ThePortalWandTeleportsThePlayerOntoItsPlacedBlock()
	{
		var lines = Run("press PortalWand\nframes 30\n" + Down + "24\nstatus\n" + Up + "1\npress PortalWand\nframes 240\nstatus\n",
			p => p.PortalWandUnlocked = new Profile.Progress(true));
		Assert.Contains("tile 25,21", lines[0]);
		Assert.Contains("tile 25,19", lines[1]);
		Assert.Null(Services.Player.ActiveTeleportTarget);
	}

	[Fact]
	public void AHitTakesHealthKnocksBackAndFlickers()
	{
		var lines = Run("frames 500\nstatus\n");
		var player = Services.Player.Character;
		Assert.Contains("health 11", lines[0]);
		Assert.True(player.IsKnocked && player.IsInvincible);
		Assert.Contains(player.GetComponentsInChildren<PackedSprite>(), s => s.renderer.material.color.a < 1f);
	}

	[Fact]
	public void DyingRestartsTheRoomWithFullHealth()
	{
		var lines = Run("frames 500\nstatus\nframes 300\nstatus\n", p => Services.Player.SetHealth(1));
		Assert.Contains("health 0", lines[0]);
		Assert.Contains("mode DeathSequence", lines[0]);
		Assert.Contains("tile 25,19 facing Down health 12", lines[1]);
		Assert.Contains("mode InGame", lines[1]);
	}
}
