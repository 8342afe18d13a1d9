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
	[InlineData(407)] // Picerate
	[InlineData(404)] // Titan
	[InlineData(411)] // Fishbun
	[InlineData(408)] // FlopFlop
	[InlineData(412)] // Ghost
	[InlineData(413)] // PetalSlug
	[InlineData(401)] // JennyRichGreen
	[InlineData(402)] // JennyRichBlue
	[InlineData(403)] // JennyRichYellow
	public void AnEnemyMovesAndDiesFromTheStick(int type)
	{
		World(1, "{" + type + " 28 16}\n");
		var enemy = (Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single();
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
		Assert.False(enemy.IsAlive);
		Run("frames 120\n");
	}

	[Theory]
	[InlineData(405)] // Turnip
	[InlineData(408)] // FlopFlop
	[InlineData(409)] // Cactus
	[InlineData(401)] // JennyRichGreen
	[InlineData(402)] // JennyRichBlue
	[InlineData(403)] // JennyRichYellow
	public void AnEnemyHurtsThePlayerWhoWalksIntoIt(int type)
	{
		World(1, "{" + type + " 22 19}\n", "axis Horizontal 1 40\n");
		Assert.True(Services.Player.Health < Constants.Player.StartingHealth);
	}

	[Theory]
	[InlineData(409, "_thornPrefab")] // Cactus
	[InlineData(402, "_laserPrefab")] // JennyRichBlue
	[InlineData(403, "_axePrefab")] // JennyRichYellow
	public void AnEnemysProjectileHurtsThePlayerItHits(int type, string field)
	{
		World(1, "{" + type + " 31 23}\n");
		var enemy = (Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single();
		enemy.Freeze();
		var shot = (Projectile)Object.Instantiate((Projectile)enemy.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(enemy));
		shot.Fire(new Vector2(-1, 0), Services.Player.Character.Center + new Vector2(1, 0));
		Run("frames 120\n");
		Assert.True(Services.Player.Health < Constants.Player.StartingHealth);
	}

	[Fact]
	public void TheOldManSaysHisMessageAndComplainsOfTheStick()
	{
		World(1, "{410 22 19 insane 0 message OldManThawed}\n");
		var text = ((Enemy)Object.FindObjectsOfType(typeof(Enemy)).Single()).GetComponentInChildren<TextMesh>();
		Assert.Equal("Ah, warm again.", text.text);
		Run("axis Horizontal 1 10\npress Attack\nframes 60\n");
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

	[Fact]
	public void ALitBombExplodesHurtingEnemiesAndOpeningABombableDoor()
	{
		World(2, "{201 33 19 trigger 3 facing 0 tag 0}\n{201 34 19 trigger 3 facing 2 tag 0}\n{206 32 19}\n{405 28 16}\n");
		var door = Find<Door>();
		Assert.True(door.IsLocked);
		var bomb = Find<Bomb>();
		bomb.Light();
		Run("frames " + (int)(Constants.Bomb.FuseTime * 60 - 30) + "\n");
		// the turnip, frozen beside the bomb, stays in the blast
		var turnip = Find<Turnip>();
		turnip.Freeze();
		turnip.Position = bomb.GetComponent<Position2D>().Position - new Vector2(1, 0);
		Run("frames 40\n");
		Assert.True(turnip.Character.Health < turnip.Character.StartingHealth);
		Assert.False(door.IsLocked);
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
			boss.Character.TakeDamage(Constants.Stick.Damage, new Vector2(0, -1), DamageType.Stick);
			Run("frames 60\n");
		}
		Assert.False(boss.IsAlive);
		Run("frames 600\n");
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

	[Fact]
	public void AnExplosionLightsTheBombBesideIt()
	{
		World(1, "{206 24 19}\n{206 25 19}\n");
		var bombs = Object.FindObjectsOfType(typeof(Bomb)).Cast<Bomb>().OrderBy(b => b.transform.position.x).ToArray();
		bombs[0].Light();
		Run("frames " + (int)(Constants.Bomb.FuseTime * 60 + 5) + "\n");
		Assert.True(bombs[0].IsDestroying);
		Assert.False(bombs[1].IsDestroying);
		Run("frames " + (int)(Constants.Bomb.FuseTime * 60 + 30) + "\n");
		Assert.True(bombs[1].IsDestroying);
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
				if(e.Type == global::World.ObjectType.OldMan)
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
