/*
 * Runs a boss enemy. Its spawn plays a timed intro of flashes and poses, and then OnSpawn starts
 * Behavior, which moves through three attack phases picked by the boss's health. Each phase
 * repeats a cycle: jump with the Jump coroutine, shake the camera, throw dumbbells aimed at the
 * player, and in later phases drop Fishbun minions from above through SpawnEnemy and DropEnemy.
 * Thrown dumbbells go into allDumbbells and landed minions into allEnemies, so OnDespawn can
 * remove them. The death effect waits until the camera calls OnDeathCameraArrived, which sets
 * deathAnimationRunning, before it plays the death animation.
 */
using Core;
using Utility = Core.Utility;
using Core.Utility;
using Coroutines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fishbunjin : Enemy, IBlockableEnemy, IBoss
{
	//Doubling jumpTime will halve his jumping speed.
	[SerializeField]
	private float _jumpHeight = 5.0f;
	[SerializeField]
	private float _jumpTime = 1.0f;
	[SerializeField]
	private float _landShake = 1.0f;
	[SerializeField]
	private float _landShakeNegation = 2.5f;
	
	[SerializeField]
	private AudioSource _introFlashSound;
	[SerializeField]
	private FishbunjinDumbbell _dumbbell;
	[SerializeField]
	private FishbunjinDumbbell _homingDumbbell;
	[SerializeField]
	private Fishbun _fishbunPrefab;
	[SerializeField]
	private Bounds _phase1Rect = new Bounds();
	[SerializeField]
	private Bounds _phase2Rect = new Bounds();
	/// <summary>
	/// This bound determines where the center of the projectile shadows will be
	/// </summary>
	[SerializeField]
	private Bounds _projectileBounds;
	[SerializeField]
	private Bounds _fishbunBounds;
	[SerializeField]
	private AnimationCurve _jumpHeightCurve;

	[SerializeField]
	private AudioSource[] _jumpSounds;
	[SerializeField]
	private AudioSource[] _landSounds;
	[SerializeField]
	private AudioSource[] _inflateSound;
	[SerializeField]
	private AudioSource[] _explodeSound;
	[SerializeField]
	private AudioSource[] _throwSound;

	[SerializeField]
	private int _phase1Hp = 10;
	[SerializeField]
	private int _phase2Hp = 5;

	[SerializeField]
	private int _phase2JumpsPerFishbun = 4;
	[SerializeField]
	private int _phase3JumpsPerFishbun = 3;

	private SpriteAnimation sprite;
	private Coroutines.ICoroutineID behaviorCoroutine;
	private List<FishbunjinDumbbell> allDumbbells = new List<FishbunjinDumbbell>();
	private List<Enemy> allEnemies = new List<Enemy>();

	private int fishbunJumpCounter;
	private Direction _direction;

	private bool deathAnimationRunning;

	public override World.ObjectType Type { get { return World.ObjectType.Fishbunjin; } }
	public bool CanBlock { get { return false; } }

	private Direction Direction
	{
		get { return _direction; }
		set { _direction = value; }
	}

	public override void CreateVisuals(Point tilePosition, World.Interfaces.IRoom owningRoom)
	{
		base.CreateVisuals(tilePosition, owningRoom);
		sprite = Services.AnimationManager.CreateAnimation("Fishbunjin", transform);
		Set(Constants.Fishbunjin, sprite.GameObject, false);

		// Registers this instance as the current boss as soon as its visuals exist;
		// NormalDieEffect clears it again.
		CurrentBoss = this;
	}

	public override void Initialize()
	{
		base.Initialize();
		sprite.Play("Pose");
	}

	protected override IEnumerator Spawn()
	{
		// The intro takes 3 + 0.2 + 1.6 + 0.2 + 0.5 = 5.5 seconds before IntroCutsceneDone turns
		// true, and 1.5 seconds more before behaviour starts.
		IntroCutsceneDone = false;
		Services.WorldCamera.BossIntroCutscene(this);
		Character.ShadowSprite.Visible = true;

		yield return Utility.Coroutines.WaitForTime(3.0f);
		
		Services.AudioManager.PlayOneShot(_introFlashSound);

		Services.PostProcessCamera.Overlay.Flash(2f, 0.1f);
		PlayRandomPose();

		yield return Utility.Coroutines.WaitForTime(0.2f);

		Services.PostProcessCamera.Overlay.Flash(2f, 0.2f);
		yield return Utility.Coroutines.WaitForTime(1.6f);

		Services.PostProcessCamera.Overlay.Flash(2f, 0.1f);

		PlayRandomPose();

		yield return Utility.Coroutines.WaitForTime(0.2f);

		Services.PostProcessCamera.Overlay.Flash(2f, 0.3f);

		yield return Utility.Coroutines.WaitForTime(0.5f);

		IntroCutsceneDone = true;

		Services.AudioManager.MusicPlayer.BossSpawn("MASTERBOSS");
		yield return Utility.Coroutines.WaitForTime(1.5f);
		PlayRandomPose();
		OnSpawn();

		// Clears the handle so the base class sees the spawn as finished.
		spawnCoroutine = null;
	}

	public override void Cleanup()
	{
		base.Cleanup();
		sprite.Destroy();
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();

		behaviorCoroutine = Services.CoroutineManager.StartCoroutine(Behavior());
		// Stays set for the whole fight and is only reset in ExitTransitionBegin.
		Services.Player.IgnoreRestartRoom = true;
	}

	protected override void OnDespawn()
	{
		base.OnDespawn();
		behaviorCoroutine.Stop();
		behaviorCoroutine = null;
		// Entries may already be destroyed, so null entries are skipped before KillBell is called.
		foreach (FishbunjinDumbbell d in allDumbbells)
		{
			if (d != null)
			{
				d.KillBell();
			}
		}
		allDumbbells.Clear();

		// Each minion gets PreExitBegin and is then destroyed after a 0.2 second delay.
		foreach (Enemy e in allEnemies)
		{
			if (e != null)
			{
				e.PreExitBegin();

				Destroy(e.gameObject, 0.2f);
			}
		}
		allEnemies.Clear();
	}

	protected override void OnDeath()
	{
		base.OnDeath();
		behaviorCoroutine.Stop();
	}

	public override void Stop()
	{
		base.Stop();
		behaviorCoroutine.Stop();
		behaviorCoroutine = null;
	}

	private void PlayRandomPose()
	{
		// randVal lies in [0, 3), so each pose has about a one-in-three chance; for example 2.4
		// plays "Pose", 1.5 plays "PoseB" and 0.7 plays "PoseC".
		float randVal = Random.value * 3.0f;

		if (randVal > 2.0f)
		{
			sprite.Play("Pose");
		}
		else if (randVal > 1.0f)
		{
			sprite.Play("PoseB");
		}
		else
		{
			sprite.Play("PoseC");
		}

		Vector3 localScale = sprite.Transform.localScale;
		// Mirrors the sprite at random by the sign of the x scale and keeps its size.
		if (Random.value < 0.5f)
		{
			localScale.x = -Mathf.Abs(localScale.x);
		}
		else
		{
			localScale.x = Mathf.Abs(localScale.x);
		}

		sprite.Transform.localScale = localScale;
	}

	private IEnumerator Jump(Vector2 from, Vector2 to, float height, float time)
	{
		Services.AudioManager.PlayOneShot(_jumpSounds);
		sprite.Play("Jump");
		// timer runs from 0 to 1, so a time of 1.0 gives a one-second jump and 2.0 gives a
		// two-second one.
		float timeScale = 1.0f / time;
		float timer = 0.0f;
		bool switched = false;

		Vector3 startP = Position2D.ToVector3WithAutoDepth(from);
		Vector3 endP = Position2D.ToVector3WithAutoDepth(to);

		Transform shadowT = Character.ShadowSprite.Transform;
		Vector3 shadowP = shadowT.position;
		// The shadow keeps its own offset and moves by the same displacement as the body (to -
		// from).
		Vector3 shadowEndP = Position2D.ToVector3(global::Position2D.FromVector3(shadowP) + (to - from));
		Vector3 shadowS = shadowT.localScale;

		// While AutoDepth is off, depth comes only from the interpolated startP/endP, and the hurt
		// box and body collider are off, so the boss can't be hit or bump anyone in the air.
		Position2D.AutoDepth = false;
		_hurtBox.enabled = false;
		Character.Collider.enabled = false;
		float lastHeight = 0;

		while (timer < 1.0f)
		{
			// jumpingBuffer is clamped to 1, so the last frame lands exactly on endP plus the
			// curve's end value times height.
			timer += Constants.Elapsed * timeScale;
			float jumpingBuffer = Mathf.Min(1.0f, timer);
			// 4t(1-t) peaks at 1 when t = 0.5, so the shadow shrinks to 25% at the apex; at t =
			// 0.25 it is 0.75, giving a scale of 1 - 0.5625 = 0.4375.
			float shadowBuffer = Mathf.Clamp(timer * (1 - timer) * 4, 0, 1);

			float nextHeight = height * _jumpHeightCurve.Evaluate(jumpingBuffer);
			// On the first frame the curve starts to fall, a random pose plays once per jump.
			if (nextHeight < lastHeight && !switched)
			{
				switched = true;
				PlayRandomPose();
			}
			lastHeight = nextHeight;

			Vector3 newPosition = startP + (endP - startP) * jumpingBuffer;
			newPosition.y += nextHeight;

			transform.position = newPosition;

			shadowT.position = shadowP + (shadowEndP - shadowP) * jumpingBuffer;

			shadowT.localScale = shadowS * (1f - (shadowBuffer * 0.75f));

			yield return null;
		}

		// Colliders and auto depth come back only after the loop ends; if the coroutine is stopped
		// mid-jump, these lines are not reached.
		_hurtBox.enabled = true;
		Character.Collider.enabled = true;
		Position2D.AutoDepth = true;
		Services.AudioManager.PlayOneShot(_landSounds);
	}

	/// <summary>
	/// The bounds are relative to startP. For example, startP (10, 5), center (0, 0), extents (3,
	/// 2) and random values 0.5 and -1 give (11.5, 3).
	/// </summary>
	private Vector2 GetNewRandomPos(Vector2 startP, Bounds bounds)
	{
		Vector2 newPos = startP;

		newPos.x += bounds.center.x;
		newPos.y += bounds.center.y;

		float randomX = Random.Range(-1f, 1f);
		float randomY = Random.Range(-1f, 1f);

		newPos.x += bounds.extents.x * randomX;
		newPos.y += bounds.extents.y * randomY;

		return newPos;
	}

	private IEnumerator ThrowBell(bool homing = false)
	{
		sprite.Play("Throw");
		// Delay between the throw animation starting and the bell appearing.
		yield return Utility.Coroutines.WaitForTime(0.15f);

		Vector2 center = Character.Center;
		FishbunjinDumbbell bell;

		if (homing)
		{
			bell = Instantiate(_homingDumbbell, center, transform.rotation) as FishbunjinDumbbell;
		}
		else
		{
			bell = Instantiate(_dumbbell, center, transform.rotation) as FishbunjinDumbbell;
		}

		// The aim is fixed at throw time, from the body center toward the player's position.
		Vector2 dir = (Services.Player.Position - center).normalized;

		// The launch point is 0.35 above the center, though the aim was measured from the center
		// itself.
		bell.Fire(dir, new Vector2(center.x, center.y + 0.35f));
		bell.SetBounds(_projectileBounds);
		// Tracked so OnDespawn can kill any bell still in flight.
		allDumbbells.Add(bell);

		Services.AudioManager.PlayOneShot(_throwSound);
	}


	// PHASES
	private IEnumerator PhaseOne(Vector2 startP)
	{
		// Health is only checked between full cycles of about 2.5 seconds plus the jump, so damage
		// taken mid-cycle ends the phase only after the cycle finishes.
		while (Character.Health > _phase1Hp)
		{
			yield return Jump(Character.Position, GetNewRandomPos(startP, _phase1Rect), _jumpHeight, _jumpTime);

			Services.CameraEffects.Impact(_landShake, _landShakeNegation);

			yield return Utility.Coroutines.WaitForTime(0.5F);

			yield return ThrowBell();

			yield return Utility.Coroutines.WaitForTime(2F);
		}
	}

	private IEnumerator PhaseTwo(Vector2 startP, Vector2 realStartP)
	{
		while (Character.Health > _phase2Hp)
		{
			yield return Jump(Character.Position, GetNewRandomPos(startP, _phase2Rect), _jumpHeight, _jumpTime);

			Services.CameraEffects.Impact(_landShake, _landShakeNegation);
			yield return Utility.Coroutines.WaitForTime(0.5f);

			// fishbunJumpCounter is a field and is not reset between phases, so phase three keeps
			// counting from where phase two stopped.
			fishbunJumpCounter++;

			if (fishbunJumpCounter >= _phase2JumpsPerFishbun)
			{
				// Each component is a random value in [-1, 1] times the extent, rounded; with
				// extents.x = 3 and 0.6, the x offset is round(1.8) = 2 tiles.
				Point fishbunOffset = new Point(Mathf.RoundToInt(Random.Range(-1f, 1f) * _fishbunBounds.extents.x), Mathf.RoundToInt(Random.Range(-1f, 1f) * _fishbunBounds.extents.y));

				SpawnEnemy(realStartP, _fishbunPrefab, fishbunOffset);
				fishbunJumpCounter = 0;
			}

			yield return ThrowBell();
			yield return Utility.Coroutines.WaitForTime(0.25f);

			PlayRandomPose();

			yield return Utility.Coroutines.WaitForTime(0.25f);
			yield return ThrowBell();

			yield return Utility.Coroutines.WaitForTime(1.0f);
		}

		// Leaving phase two fires one homing bell as a transition.
		yield return ThrowBell(true);
		yield return Utility.Coroutines.WaitForTime(0.1f);
	}


	private IEnumerator PhaseThree(Vector2 startP, Vector2 realStartP)
	{
		// Has no exit; it runs until OnDeath, Stop or OnDespawn stops the behavior coroutine.
		while (true)		
		{
			Vector2 target = Services.Player.Character.Position;
			// Aims at the player but clamps the landing spot to _phase2Rect placed at startP. For
			// example, with startP.x 10 and a rect spanning -3..3, a player at x 20 gives a target
			// x of 13.
			target.x = Mathf.Clamp(target.x, startP.x + _phase2Rect.min.x, startP.x + _phase2Rect.max.x);
			target.y = Mathf.Clamp(target.y, startP.y + _phase2Rect.min.y, startP.y + _phase2Rect.max.y);

			yield return Jump(Character.Position, target, _jumpHeight, _jumpTime);

			Services.CameraEffects.Impact(_landShake, _landShakeNegation);
			yield return Utility.Coroutines.WaitForTime(0.5f);

			fishbunJumpCounter++;
			if (fishbunJumpCounter >= _phase3JumpsPerFishbun)
			{
				Point fishbunOffset = new Point(Mathf.RoundToInt(Random.Range(-1f, 1f) * _fishbunBounds.extents.x), Mathf.RoundToInt(Random.Range(-1f, 1f) * _fishbunBounds.extents.y));

				SpawnEnemy(realStartP, _fishbunPrefab, fishbunOffset);

				fishbunJumpCounter = 0;
			}

			yield return ThrowBell();
			yield return Utility.Coroutines.WaitForTime(0.1f);

			PlayRandomPose();

			yield return Utility.Coroutines.WaitForTime(0.2f);
			yield return ThrowBell();
			yield return Utility.Coroutines.WaitForTime(0.1f);

			PlayRandomPose();

			yield return Utility.Coroutines.WaitForTime(0.2f);
			yield return ThrowBell();

			yield return Utility.Coroutines.WaitForTime(0.5f);
		}
	}

	/// <summary>
	/// The main jumping around behavior for the enemy.
	/// </summary>
	private IEnumerator Behavior()
	{
		// startP is the boss position at fight start and anchors every phase rect; realStartP is
		// the transform offset by (+0.5, -0.5) and is used as the minion spawn origin.
		Vector2 startP = Character.Position;
		Vector2 realStartP = new Vector2(transform.position.x + 0.5f, transform.position.y - 0.5f);

		//change the projectile bounds so that it reflects where the boss is
		Vector3 center = _projectileBounds.center;
		// Moves the serialized relative bounds into world space once, at the start of the
		// behavior.
		center.x += startP.x;
		center.y += startP.y;
		_projectileBounds.center = center;

		while (true)
		{
			yield return Utility.Coroutines.WaitForTime(2.0f);

			yield return PhaseOne(startP);
			yield return PhaseTwo(startP, realStartP);
			yield return PhaseThree(startP, realStartP);

			yield return null;
		}
	}

	private void SpawnEnemy(Vector2 startP, Enemy enemyPrefab, Point offset)
	{
		Enemy newEnemy = Instantiate(enemyPrefab) as Enemy;

		Point tilePos = Utility.Position.ToTilePosition(startP) + offset;
		// Mirrors the tile row: Y = -Y - 1, so a tile Y of 4 becomes -5.
		tilePos.Y = -tilePos.Y - 1;

		newEnemy.CreateVisuals(tilePos, Services.World.ActiveRoom);

		// Pancake minions use the "Move" animation; any other prefab uses "WalkRight".
		if (enemyPrefab is Pancake)
		{
			newEnemy.Sprite.Play("Move");
		}
		else
		{

			newEnemy.Sprite.Play("WalkRight");
		}

		newEnemy.SpawnedByBoss = true;
		// Hides the whole minion and then reactivates only its shadow; DropEnemy reactivates the
		// body on its first frame.
		Misc.SetActiveRecursively(newEnemy.gameObject, false);
		newEnemy.Character.ShadowSprite.GameObject.SetActiveRecursively(true);

		Services.CoroutineManager.StartCoroutine(DropEnemy(newEnemy, 10f, 1f));

		//just try to find an empty slot
		for (int i = 0; i < allEnemies.Count; i++)
		{
			// Reuses the first slot that is null or holds a dead, invisible enemy. If no slot
			// qualifies, the new minion is not added here, and DropEnemy adds it after a valid
			// landing.
			Enemy e = allEnemies[i];
			if (e == null || (!e.IsAlive && !e.Character.IsVisible))
			{
				if (e != null)
				{
					// A failing PreExitBegin is logged, so the old enemy is still destroyed and
					// its slot reused.
					try
					{
						e.PreExitBegin();
					}
					catch (System.Exception exc)
					{
						UnityEngine.Debug.LogWarning(exc.Message);
					}
					Destroy(e.gameObject);
				}
				allEnemies[i] = newEnemy;
				return;
			}
		}
	}

	private IEnumerator DropEnemy(Enemy enemy, float height, float time)
	{
		Vector3 startP = enemy.transform.position;
		Vector3 endP = startP;
		endP.y += height;

		Transform shadow = enemy.Character.ShadowSprite.Transform;
		Vector3 shadowP = shadow.position;
		Vector3 shadowS = shadow.localScale;

		// timer starts at 1 whatever time is. With time 1, m goes from 0 to 1 and m2 = 1 - m² from
		// 1 to 0, so the minion starts height units up and eases down; at m = 0.5 it is still 75%
		// of the height up.
		float timer = 1;
		while (enemy != null && timer > 0)
		{
			timer -= Constants.Elapsed;
			float m = 1f - Mathf.Max(0, timer / time);
			float m2 = 1 - m*m;

			Vector3 position = startP + (endP - startP) * m2;

			enemy.transform.position = position;

			// The shadow stays at the landing spot and grows from 10% to 100% of its scale as the
			// minion falls.
			shadow.transform.localScale = shadowS * (0.1f + m * 0.9f);
			shadow.transform.position = shadowP;

			// The loop also ends early if the minion is destroyed mid-fall.
			if (!enemy.gameObject.active)
			{
				Misc.SetActiveRecursively(enemy.gameObject, true);
			}

			yield return null;
		}

		if (enemy != null)
		{
			// The impact effect sits at the minion's center with y negated and z one unit behind
			// the minion.
			ParticleSystem p = new ParticleSystem("TitanFallImpact", null, true);
			Vector3 newPos = enemy.Character.Center;

			newPos.z = enemy.transform.position.z + 1;
			newPos.y = newPos.y * -1f;

			p.Transform.position = newPos;

			enemy.EnterTransitionEnd();
			

			
			// The minion is kept only if its collider fits its tile and the boss is still alive;
			// otherwise it waits a frame, runs PreExitBegin and is destroyed after 0.2 seconds.
			if (Core.Collision.CollisionManager.CanColliderBeHere(enemy.Character.Collider, enemy.Position2D.TilePosition) &&
				IsAlive)
			{
				if(!allEnemies.Contains(enemy))
				{
					allEnemies.Add(enemy);
				}
			}
			else
			{
				yield return null;
				enemy.PreExitBegin();

				Destroy(enemy.gameObject, 0.2f);
			}
		}
	}

	protected override void OnBodyCollision(Core.Collision.RectCollider self, Core.Collision.RectCollider other)
	{
		base.OnBodyCollision(self, other);
		if ((self.CollisionTags & Core.Collision.CollisionTags.Enemy) != 0 &&
			(other.CollisionTags & Core.Collision.CollisionTags.Player) != 0)
		{
			// Knockback points from the boss center toward the player.
			Vector2 forceVec = (other.Center - self.Center).normalized * Constants.Fishbunjin.KnockBackForce;
			Services.Player.Character.TakeDamage(Constants.Fishbunjin.Damage, forceVec, DamageType.Bump);
		}
	}

	public override void Tick()
	{
		base.Tick();

		// Iterates backward so RemoveAt doesn't shift entries that have not been checked yet.
		for (int i = allEnemies.Count - 1; i >= 0; i--)
		{
			if (allEnemies[i] == null)
			{
				allEnemies.RemoveAt(i);
			}
		}
	}

	public void Block()
	{
	}

	protected override IEnumerator NormalDieEffect()
	{
		// The boss is unregistered before the early return, so it is unregistered even when the
		// player is dying.
		CurrentBoss = null;
		Services.AudioManager.PlayOneShot(_inflateSound);
		Services.AudioManager.MusicPlayer.BossDied("MASTERBOSS");
		sprite.PlaySingleFrame("Death", 0);
		Character.ShadowSprite.Visible = false;

		// Reset before the cutscene starts, so the wait below needs a new OnDeathCameraArrived
		// call.
		deathAnimationRunning = false;
		if (Services.Player.IsDying)
		{
			UnityEngine.Debug.Log("Player is dying. Aborting boss death");
			yield break;
		}
		// From here on the death cutscene drives timing; the loop polls every frame until the
		// camera arrives.
		Services.Player.BossDied = true;
		Services.WorldCamera.BossDeathCutscene(this);
		while (!deathAnimationRunning)
		{
			yield return null;
		}
		sprite.Play("Death");
		yield return base.NormalDieEffect();
		Services.AudioManager.PlayOneShot(_explodeSound);
		Transform bossConfetti = Services.ParticleSystemManager.CreateParticleSystem("BossConfetti", transform);
		Vector3 pos = bossConfetti.transform.position;
		pos = pos + (Vector3)Data.DeathEffectOffset;
		bossConfetti.transform.position = pos;
		sprite.Alpha = 0.0f;
		// Cleared at the end, so DeathAnimationIsRunning is true only between camera arrival and
		// the end of the effect.
		deathAnimationRunning = false;
	}

	public Vector2 CameraPosition
	{
		// Offsets the camera focus by (0.25, 0.25) from the boss position.
		get { return Position2D.Position + new Vector2(3f/12f, 0.25f); }
	}

	public bool IntroCutsceneDone { get; private set; }

	public bool DeathAnimationIsRunning
	{
		get { return deathAnimationRunning; }
	}

	public void OnDeathCameraMovementDone()
	{
	}

	public override void ExitTransitionBegin()
	{
		// Undoes the flag set in OnSpawn; when the room is left with the boss still alive, the
		// music player is told the boss died.
		Services.Player.IgnoreRestartRoom = false;
		Services.WorldCamera.CancelAllBossCutscenes();
		if (IsAlive)
		{
			Services.AudioManager.MusicPlayer.BossDied("MASTERBOSS");
		}
	}

	public void OnDeathCameraArrived()
	{
		// Releases the wait in NormalDieEffect.
		deathAnimationRunning = true;
	}
}
