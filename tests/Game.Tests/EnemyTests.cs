using System.IO;
using System.Linq;
using Core;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies in a world the start program builds from one level file of a room or two: the player
/// spawns at tile 20,19 of the first room (tiles 17..33 by 13..25).
/// </summary>
[Collection("Engine")]
public class EnemyTests
{
	/// <summary>
	/// Builds the world from a level of one row of rooms inside walls holding the given objects,
	/// enters it from the menu and runs the script after. The row starts at tile left,top (the
	/// rooms above and to the left stand empty); the player spawns 3,6 into it.
	/// </summary>
	static void World(int rooms, string objects, string script = "", int left = 17, int top = 13)
	{
		var dir = Path.Combine(Path.GetTempPath(), "enemy-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		var header = File.ReadAllLines(Path.Combine(Game.Tests.TestBed.Root, "data", "levels", "CAVE1.txt"))[0];
		var map = header + "\n" + (left / 17 + rooms + 1) + " " + (top / 13 + 2) + " 17 13\n" + string.Concat(Enumerable.Range(1, top / 13).SelectMany(y => Enumerable.Range(1, left / 17 + rooms - 1).Select(x => "{801 " + 17 * x + " " + 13 * y + " size 0 lighting 0 shadow 0 fill 0}\n")));
		var walls = Enumerable.Range(left, 17 * rooms).SelectMany(x => new[] { x + " " + top, x + " " + (top + 12) }).Concat(Enumerable.Range(top + 1, 11).SelectMany(y => new[] { left + " " + y, left + 17 * rooms - 1 + " " + y }));
		File.WriteAllText(Host.Level = Path.Combine(dir, "CAVE1.txt"), map + string.Concat(walls.Select(w => "{101 " + w + " image 0}\n")) + "{901 " + (left + 3) + " " + (top + 6) + "}\n" + objects);
		Game.Tests.TestBed.NewScene();
		Host.Setup(dir, false);
		try
		{
			Run("frames 10\npress MenuAccept\nframes 10\npress MenuAccept\nframes 30\n" + script);
		}
		finally
		{
			Host.Level = null;
		}
	}

	/// <summary>
	/// Runs script lines; an exception in a frame fails the test with its stack.
	/// </summary>
	static void Run(string script)
	{
		var error = new StringWriter();
		System.Console.SetError(error);
		Assert.True(0 == Host.Run(new StringReader(script), TextWriter.Null), error.ToString());
	}

	static T Find<T>() where T : Object
	{
		return (T)Object.FindObjectsOfType(typeof(T)).Single();
	}

	[Theory]
	[InlineData(405)] // Turnip
	[InlineData(406)] // Pancake
	[InlineData(407)] // Picerate
	[InlineData(404)] // Titan
	[InlineData(411)] // Fishbun
	[InlineData(408)] // FlopFlop
	[InlineData(412)] // Ghost
	[InlineData(401)] // JennyRichGreen
	[InlineData(402)] // JennyRichBlue
	[InlineData(403)] // JennyRichYellow
	[InlineData(409, true)] // Cactus, which sleeps till hit or bumped
	[InlineData(413, false, true)] // PetalSlug, which blocks every hit
	public void AnEnemyMovesAndDiesFromTheStickUnlessItBlocks(int type, bool wake = false, bool blocks = false)
	{
		World(1, "{" + type + " 28 16}\n");
		var enemy = (Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single();
		if(wake) // onto the player, whose bump wakes it
			enemy.Character.Teleport(new Point(20, 19));
		var start = enemy.Position2D.Position;
		Run("frames 120\n");
		Assert.NotEqual(start, enemy.Position2D.Position);
		// frozen in front of the player, who faces right and swings the stick
		Run("axis Horizontal 1 1\n");
		for(int i = 0; i < 20 && enemy.IsAlive; i++)
		{
			enemy.Freeze();
			enemy.Position2D.Position = Services.Player.Character.Center + new Vector2(0.5f, -0.5f);
			Run("press Attack\nframes 30\n");
		}
		// a blocked hit strikes a spark off it and leaves its health whole
		Assert.True(blocks ? enemy.transform.Find("BlockSpark(Clone)") != null && enemy.Character.Health == enemy.Character.StartingHealth : !enemy.IsAlive);
		Run("frames 120\n");
	}

	[Theory]
	[InlineData(401)] // JennyRichGreen
	[InlineData(402)] // JennyRichBlue
	[InlineData(403)] // JennyRichYellow
	[InlineData(407)] // Picerate
	[InlineData(413)] // PetalSlug
	[InlineData(409, true)] // Cactus
	public void AKilledEnemyWalksAndFiresNoMore(int type, bool wake = false)
	{
		World(1, "{" + type + " 28 16}\n");
		var enemy = (Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single();
		if(wake) // onto the player, whose bump wakes it
			enemy.Character.Teleport(new Point(20, 19));
		Run("frames 60\n");
		enemy.Character.Kill();
		var at = enemy.Position2D.Position;
		Run("frames 300\n");
		Assert.Equal(at, enemy.Position2D.Position);
	}

	[Theory]
	[InlineData(405)] // Turnip
	[InlineData(408)] // FlopFlop
	[InlineData(409)] // Cactus
	[InlineData(406)] // Pancake
	[InlineData(407)] // Picerate
	[InlineData(413)] // PetalSlug
	[InlineData(401)] // JennyRichGreen
	[InlineData(402)] // JennyRichBlue
	[InlineData(403)] // JennyRichYellow
	public void AnEnemyHurtsThePlayerWhoWalksIntoIt(int type)
	{
		World(1, "{" + type + " 22 19}\n");
		// put a tile ahead as the player sets off, before a wanderer walks away
		((Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single()).Character.Teleport(new Point(21, 19));
		Run("axis Horizontal 1 40\n");
		Assert.True(Services.Player.Health < Constants.Player.StartingHealth);
	}

	[Fact]
	public void TheGhostCatchesThePlayerWhoStandsAndTheRoomStartsOver()
	{
		World(1, "{412 28 16}\n");
		var spawn = Services.Player.Character.FeetPosition.x;
		Run("axis Horizontal 1 20\nframes 700\n");
		Assert.Equal(spawn, Services.Player.Character.FeetPosition.x, 3);
	}

	[Theory]
	[InlineData(409)] // Cactus
	[InlineData(413)] // PetalSlug
	[InlineData(402)] // JennyRichBlue
	[InlineData(403)] // JennyRichYellow
	public void AnEnemyFiresByItsRuleAndItsShotHurtsThePlayer(int type)
	{
		// along the player's corridor, past a torch that stops the enemy but not its shots
		World(1, string.Concat(Enumerable.Range(18, 15).Select(x => "{101 " + x + " 18 image 0}\n{101 " + x + " 20 image 0}\n")) + "{303 22 19 tag 0}\n{" + type + " 23 19}\n");
		// a cactus sleeps till hit, bumped or thawed
		((Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single()).Freeze();
		// till the first shot lands, before more kill the player and the room starts over
		for(int i = 0; i < 50 && Services.Player.Health == Constants.Player.StartingHealth; i++)
			Run("frames 30\n");
		Assert.True(Services.Player.Health < Constants.Player.StartingHealth);
	}

	[Fact]
	public void TheOldManSaysHisMessageStopsThePlayerAndComplainsOfTheStick()
	{
		World(1, "{410 20 21 insane 0 message OldManThawed}\n");
		var text = ((Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single()).GetComponentInChildren<TextMesh>();
		Assert.Equal("Ah, warm again.", text.text);
		Run("axis Vertical -1 40\npress Attack\nframes 60\n");
		Assert.Equal(20, Core.Utility.Position.ToTilePosition(Services.Player.Character.FeetPosition).Y);
		Assert.Equal("Ouch! Mind the stick.", text.text);
	}

	[Fact]
	public void TheIceWandFreezesAnEnemyThatStandsStillShakesAndThaws()
	{
		World(1, "{405 22 19}\n");
		var turnip = Find<Turnip>();
		Profile.ActiveProfile.IceWandUnlocked = new Profile.Progress(true);
		Run("axis Horizontal 1 1\npress IceWand\nframes 30\n");
		Assert.True(turnip.IsFrozen);
		var at = turnip.Position;
		var sprite = turnip.Character.ShadowSprite.GameObject.transform.parent.GetComponentsInChildren<PackedSprite>(true).First(p => p.name.StartsWith("Turnip")).transform;
		var rest = sprite.localPosition;
		Run("frames 100\n");
		Assert.True(turnip.IsFrozen);
		Assert.Equal(at, turnip.Position);
		Assert.NotEqual(rest, sprite.localPosition);
		Run("frames 40\n");
		Assert.False(turnip.IsFrozen);
		Assert.Equal(rest, sprite.localPosition);
		Run("frames 30\n");
		Assert.NotEqual(at, turnip.Position);
	}

	/// <summary>
	/// The cactus, frozen in front of the player, melts at the fire sword's swing.
	/// </summary>
	[Fact]
	public void AFrozenCactusMeltsAtTheFireSword()
	{
		World(1, "{409 22 19}\n");
		Profile.ActiveProfile.FireSwordUnlocked = new Profile.Progress(true);
		var cactus = Find<Cactus>();
		cactus.Freeze();
		cactus.Position2D.Position = Services.Player.Character.Center + new Vector2(0.5f, -0.5f);
		Run("axis Horizontal 1 1\npress Attack\nframes 30\n");
		Assert.False(cactus.IsAlive);
		Assert.Contains(cactus.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("EnemyMelt"));
	}

	[Fact]
	public void AMonsterLockedDoorOpensWhenTheRoomsEnemiesAreDead()
	{
		World(2, "{201 33 19 trigger 2 facing 0 tag 0}\n{201 34 19 trigger 2 facing 2 tag 0}\n{405 28 16}\n{408 24 22}\n");
		var door = Find<Door>();
		var enemies = Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().ToArray();
		enemies[0].Character.Kill();
		Run("frames 10\n");
		Assert.True(door.IsLocked);
		enemies[1].Character.Kill();
		Run("frames 10\n");
		Assert.False(door.IsLocked);
	}

	/// <summary>
	/// The room has a second bombable door above, out of the blast: only the blown door opens, and
	/// the profile keeps it under its own group (the room's bombable doors count down from
	/// BombableDoor in the file's order).
	/// </summary>
	[Fact]
	public void ALitBombExplodesHurtingEnemiesAndOpeningABombableDoor()
	{
		World(2, "{201 33 15 trigger 3 facing 0 tag 0}\n{201 34 15 trigger 3 facing 2 tag 0}\n{201 33 19 trigger 3 facing 0 tag 0}\n{201 34 19 trigger 3 facing 2 tag 0}\n{206 32 19}\n{405 28 16}\n");
		var doors = Object.FindObjectsOfType(typeof(Door)).Cast<Door>().OrderBy(d => d.transform.position.y).ToArray();
		var door = doors[0];
		Assert.True(door.IsLocked);
		var bomb = Find<Bomb>();
		// the player walks up to the bomb and swings the fire sword at it
		Profile.ActiveProfile.FireSwordUnlocked = new Profile.Progress(true);
		Run("axis Horizontal 1 130\npress Attack\nframes " + (int)(Constants.Bomb.FuseTime * 60 - 30) + "\n");
		// the turnip, frozen a tile off the bomb's corner (not touching it), stays in the blast
		var turnip = Find<Turnip>();
		turnip.Freeze();
		turnip.Position = bomb.GetComponent<Position2D>().Position - new Vector2(1, 1);
		Run("frames 60\n");
		Assert.True(turnip.Character.Health < turnip.Character.StartingHealth);
		Assert.False(door.IsLocked);
		Assert.True(doors[1].IsLocked);
		Assert.True(Profile.ActiveProfile.IsTriggerUnlocked(Constants.Triggers.BombableDoor - 1, "CAVE", 0, 0, 0));
		Assert.False(Profile.ActiveProfile.IsTriggerUnlocked(Constants.Triggers.BombableDoor, "CAVE", 0, 0, 0));
	}

	/// <summary>
	/// A push block stopped mid-move: frozen by the ice wand while it is pushed, and then, pushed
	/// again as ice, by leaving the room while it slides, which stops its slide sound and gives it
	/// its size back.
	/// </summary>
	[Fact]
	public void APushBlockFrozenOrLeftWhileMovingStopsWithItsStopCallbacks()
	{
		World(1, "{204 22 19}\n");
		Profile.ActiveProfile.IceWandUnlocked = new Profile.Progress(true);
		var block = Find<PushBlock>();
		var pushable = (Pushable)Builder.Get(block, "_pushable");
		// leaning on it for the push wait time pushes it; it is still moving when the shot hits, and
		// slides on as ice to the wall
		Run("axis Horizontal 1 78\n");
		Assert.True(pushable.IsMoving);
		Run("press IceWand\nframes 300\n");
		Assert.True((bool)Builder.Get(block, "_isIce"));
		Assert.Equal(new Vector2(32, 19), pushable.Position);
		Assert.False(pushable.IsMoving);

		// from above it is pushed down, and the room is left while it slides
		Run("axis Horizontal 1 300\naxis Vertical 1 14\naxis Horizontal 1 30\naxis Vertical -1 80\n");
		Assert.True(pushable.IsMoving);
		Assert.True(((AudioSource)Builder.Get(block, "icePushLoopSound")).isPlaying);
		block.ExitTransitionBegin();
		var loop = (AudioSource)Builder.Get(block, "icePushLoopSound");
		Assert.True(loop == null || !loop.isPlaying);
		Assert.Equal(1f, ((Core.Collision.RectCollider)Builder.Get(block, "_collider")).Width);
	}

	/// <summary>
	/// A blue jenny caged by walls, whose moves are blocked while the player flickers, collides with
	/// the player again once the flicker is over.
	/// </summary>
	[Fact]
	public void ABlueJennyBlockedWhileThePlayerFlickersCollidesWithThePlayerAgainAfter()
	{
		var cage = new[] { "27 15", "28 15", "29 15", "27 16", "29 16", "27 17", "28 17", "29 17" };
		World(1, string.Concat(cage.Select(w => "{101 " + w + " image 0}\n")) + "{402 28 16}\n", "frames 120\n");
		var jenny = Find<JennyRichBlue>();
		Services.Player.Character.TakeDamage(1, Vector2.zero, DamageType.Bump);
		Run("frames 30\n");
		Assert.True(Services.Player.Character.IsInvincible);
		Run("frames 300\n");
		Assert.False(Services.Player.Character.IsInvincible);
		Assert.NotEqual(Core.Collision.CollisionTags.NoCollision, jenny.Character.Collider.CollidesWithTags & Core.Collision.CollisionTags.Player);
	}

	/// <summary>
	/// A yellow jenny frozen and thawed out of the player's reach, then put in line with the player,
	/// throws its axe at its first attack.
	/// </summary>
	[Fact]
	public void AYellowJennyFrozenAndThawedWhileWalkingThrowsItsAxeAtItsNextAttack()
	{
		World(1, "{403 30 15}\n", "frames 60\n");
		var jenny = Find<JennyRichYellow>();
		jenny.Freeze();
		for(int i = 0; i < 600 && jenny.IsFrozen; i++)
			Run("frames 1\n");
		Assert.False(jenny.IsAttacking);
		jenny.Character.Teleport(new Point(23, 19));
		for(int i = 0; i < 600 && !jenny.IsAttacking; i++)
			Run("frames 1\n");
		var thrown = false;
		for(int i = 0; i < 300 && jenny.IsAttacking; i++)
		{
			Run("frames 1\n");
			thrown |= Object.FindObjectsOfType(typeof(Axe)).Length > 0;
		}
		Assert.True(thrown);
	}

	[Theory]
	[InlineData(416)] // TheLichousTurnip
	[InlineData(419)] // Fishbunjin
	public void ABossFightStartsOnEnteringRunsAndEndsInItsDeath(int type)
	{
		World(1, "{" + type + " 26 17}\n", "frames 1500\n");
		var boss = Enemy.CurrentBoss;
		Assert.NotNull(boss);
		for(int i = 0; i < 200 && boss.IsAlive; i++)
		{
			boss.Character.TakeDamage(Constants.FireSword.Damage, new Vector2(0, -1), DamageType.Fire);
			Run("frames 60\n");
		}
		Assert.False(boss.IsAlive);
		Run("frames 60\n");
		var at = boss.transform.position; // dead, it neither jumps nor wanders on
		Run("frames 600\n");
		Assert.Equal(at, boss.transform.position);
	}

	[Fact]
	public void APancakeEatsTheBombBesideIt()
	{
		World(1, "{406 28 19}\n{206 29 19}\n", "frames 60\n");
		Assert.True(Find<Bomb>().IsDestroying);
	}

	[Fact]
	public void MechaItanWithoutToolsSkipsHisPhasesDiesAndThrowsInTheChest()
	{
		World(1, "{417 26 17}\n{207 30 22 prize 0}\n{902 22 22}\n", "frames 1500\n" + string.Concat(Enumerable.Repeat("press MenuAccept\nframes 60\n", 8)) + "frames 600\n");
		Assert.False(Find<MechaItan>().IsAlive);
		Assert.Equal(77f, MechaItan.Chest.transform.position.x);
	}

	/// <summary>
	/// A money chest opened in the room before his is not his: his stair waits for his own chest.
	/// </summary>
	[Fact]
	public void AMoneyChestOpenedBeforeHisRoomDoesNotRaiseTheCastleBossStair()
	{
		World(2, "{207 54 43 prize 1}\n{417 76 43}\n{207 77 46 prize 1}\n{902 75 46}\n", "axis Vertical 1 20\npress Attack\nframes 60\naxis Horizontal 1 200\nframes 1500\n"
			+ string.Concat(Enumerable.Repeat("press MenuAccept\nframes 60\n", 8)) + "frames 600\n", 51, 39);
		Assert.Equal(100, Profile.ActiveProfile.Gold);
		Assert.False(Find<MechaItan>().IsAlive);
		Assert.False(MechaItan.Stairs.Collider.IsRegistered);
	}

	/// <summary>
	/// The whole world continued in the cave's castle boss room, without tools: he dies, the money
	/// chest opened, he raises his stair, which leads up; back down, he is gone for good.
	/// </summary>
	[Fact]
	public void TheBeatenCastleBossRaisesHisStairUpAndDoesNotComeBack()
	{
		var lines = RoomObjectTests.Play(3, 77, 48, "frames 1500\n" + string.Concat(Enumerable.Repeat("press MenuAccept\nframes 60\n", 8)) + "frames 600\naxis Vertical 1 10\npress Attack\nframes 360\n"
			+ "axis Horizontal -1 24\naxis Vertical 1 20\nframes 200\nstatus\naxis Vertical -1 20\naxis Vertical 1 30\nframes 200\nstatus\n", "CAVE", 2);
		Assert.Contains("zone CAVE floor 1 room 3,2 ", lines[0]);
		Assert.Contains("zone CAVE floor 0 room 3,2 ", lines[1]);
		Assert.DoesNotContain("MechaItan", lines[1]);
		Assert.True(Profile.ActiveProfile.DefeatedCastleBoss.Value);
	}

	/// <summary>
	/// The whole world continued in the cave's first room: down into the cactus's room and straight
	/// back before its enemies wake, the run goes on with the player back in the first room.
	/// </summary>
	[Fact]
	public void LeavingTheCactussRoomBeforeItWakesGoesOn()
	{
		var lines = RoomObjectTests.Play(0, 24, 23, "axis Vertical -1 60\naxis Vertical 1 40\nframes 120\nstatus\n", "CAVE");
		Assert.Contains("zone CAVE floor 0 room 0,0 ", lines[0]);
	}

	[Fact]
	public void AnExplosionLightsTheBombBesideIt()
	{
		World(1, "{206 24 19}\n{206 25 19}\n");
		var bombs = Object.FindObjectsOfType(typeof(Bomb)).Cast<Bomb>().OrderBy(b => b.transform.position.x).ToArray();
		bombs[0].Light();
		bombs[0].SpawnedByBoss = true; // one a boss threw is gone after its blast, the room's stays
		Run("frames " + (int)(Constants.Bomb.FuseTime * 60 + 5) + "\n");
		Assert.True(bombs[0].IsDestroying);
		Assert.False(bombs[1].IsDestroying);
		Run("frames " + (int)(Constants.Bomb.ChainReactionDelayTime * 60 + 125) + "\n");
		Assert.True(bombs[1].IsDestroying);
		Assert.True(bombs[0] == null && bombs[1] != null);
	}

	/// <summary>
	/// The fishbun walks at the player standing on the flat portal block and bumps it off: the
	/// block inflates under the fishbun, which flies up and dies.
	/// </summary>
	[Fact]
	public void ThePortalBlockInflatingUnderAnEnemyLaunchesIt()
	{
		World(1, "{411 23 19}\n");
		Profile.ActiveProfile.PortalWandUnlocked = new Profile.Progress(true);
		var fishbun = Find<Fishbun>();
		Run("press PortalWand\nframes 300\n");
		Assert.False(fishbun.IsAlive);
		Assert.True(fishbun.Position2D.Position.y < 15);
	}

	/// <summary>
	/// The portal wand's shot hits the enemy frozen two tiles ahead of the player.
	/// </summary>
	[Fact]
	public void ThePortalWandSendsTheEnemyItHitsOntoItsBlock()
	{
		World(1, "{411 22 17}\n");
		Profile.ActiveProfile.PortalWandUnlocked = new Profile.Progress(true);
		var enemy = (Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single();
		enemy.Freeze();
		Run("press PortalWand\nframes 30\naxis Vertical 1 24\naxis Horizontal 1 1\npress PortalWand\nframes 60\n");
		Assert.Equal(new Point(20, 19), Core.Utility.Position.ToTilePosition(enemy.Character.FeetPosition));
	}

	/// <summary>
	/// The flopflop hops into the bomb: only the explosion hurts, not the bomb's body.
	/// </summary>
	[Fact]
	public void AnUnlitBombHurtsNoEnemyThatTouchesIt()
	{
		World(1, "{408 26 22}\n{206 28 22}\n", "frames 300\n");
		var flopflop = (Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single();
		Assert.Equal(flopflop.Character.StartingHealth, flopflop.Character.Health);
	}

	[Fact]
	public void MechaItanWithAllToolsRunsHisSevenPhasesDiesAndThrowsInTheChest()
	{
		World(1, "{417 76 43}\n{207 80 48 prize 0}\n{902 72 48}\n", "", 68, 39);
		Profile.ActiveProfile.FireSwordUnlocked = Profile.ActiveProfile.PortalWandUnlocked = Profile.ActiveProfile.IceWandUnlocked = new Profile.Progress(true);
		Run("frames 1500\n" + string.Concat(Enumerable.Repeat("press MenuAccept\nframes 60\n", 8)));
		var boss = Find<MechaItan>();
		var phases = new System.Collections.Generic.HashSet<MechaItan.Phases>();
		for(int i = 0; i < 300 && boss.IsAlive; i++)
		{
			phases.Add(boss.CurrentPhase);
			// the blast of a bomb he throws hurts him; what he throws that has landed is killed, the old men burned
			if(Object.FindObjectsOfType(typeof(Bomb)).Length > 0)
				boss.Character.TakeDamage(1, Vector2.zero, DamageType.Explosion);
			foreach(Enemy e in Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().Where(e => e.SpawnedByBoss && e.IsAlive && e.GetComponentsInChildren<Core.Collision.RectCollider>().Any(c => c.IsRegistered)))
				if(e.Type == global::World.ObjectType.Oldman)
					e.GetType().GetMethod("Burned", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(e, null);
				else
					e.Character.Kill();
			Run("frames 60\n");
		}
		Run("frames 600\n");
		Assert.Equal(7, phases.Count);
		Assert.Equal(77f, MechaItan.Chest.transform.position.x);
	}
}
