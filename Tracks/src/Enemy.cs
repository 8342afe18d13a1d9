using System.Collections;
using Coroutines;
using Core;
using Core.Collision;
using UnityEngine;
using World.Interfaces;
using World.Settings;

/// <summary>
/// The base of every enemy: a room object that owns a Character and a Position2D. It starts
/// updating when the room's enter transition ends (Initialize runs Spawn, which ends in OnSpawn),
/// takes damage, freezes and dies through its Character, and stops when the room is left
/// (PreExitBegin, then Cleanup and OnDespawn).
/// </summary>
public abstract class Enemy : PrefabListItem, IUpdatable, IRoomObject
{
	/// <summary>
	/// The collider that takes weapon hits, where the enemy has one apart from its body.
	/// </summary>
	[SerializeField] protected RectCollider _hurtBox;
	[SerializeField] private Heart _heartPrefab;

	protected ICoroutineID spawnCoroutine;
	private ICoroutineID frozenCoroutine, chaseCoroutine;
	private float freezeCounter;
	private bool spawned, launched, melting, postDeathDone;

	public static Enemy CurrentBoss { get; set; }
	public bool SpawnedByBoss { get; set; }
	public Character Character { get; private set; }
	public Position2D Position2D { get; private set; }
	public Core.ConstantTypes.Enemy Data { get; private set; }
	public Transform Transform { get { return transform; } }

	public virtual int UpdateOrder { get { return Constants.UpdateOrder.Enemy; } }
	public virtual int StartOrder { get { return Constants.StartupOrder.Enemy; } }
	public virtual SpriteAnimation Sprite { get { return null; } }
	public virtual Vector3 SparklePosition { get { return Character.Collider.UnityCenter; } }
	public virtual bool IsAlive { get { return Character.IsAlive; } }
	public virtual bool IsFrozen { get { return frozenCoroutine != null; } }

	void Awake()
	{
		Character = GetComponent<Character>();
		Position2D = GetComponent<Position2D>();
	}

	/// <summary>
	/// Stores the data, sets the Character up on the drawer and wires its callbacks. isVisible
	/// tells whether the enemy shows during the enter transition; it shows when it ends.
	/// </summary>
	protected void Set(Core.ConstantTypes.Enemy data, GameObject drawerObject, bool isVisible = true)
	{
		Data = data;
		Character.Set(data, drawerObject, this);
		Character.IsVisible = isVisible;
		Character.TakeDamageCallback += OnTakeDamage;
		Character.DeathCallback += OnDeath;
		Character.TeleportCallback += OnTeleport;
		Character.Collider.CollisionCallback += OnBodyCollision;
		if (_hurtBox != null)
		{
			_hurtBox.Tag = Character;
			_hurtBox.CollisionCallback += OnBodyCollision;
		}
	}

	#region IRoomObject
	public virtual void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.AutoDepth = true;
		Position2D.TilePosition = tilePosition;
	}

	public virtual void DestroyVisuals(IRoom owningRoom)
	{
	}

	public virtual void EnterTransitionBegin() { }
	public virtual void EnterTransitionTick(float f) { }

	public virtual void EnterTransitionEnd()
	{
		Character.IsVisible = true;
		UpdateManager.Add(this, UpdateLayer.World);
	}

	public virtual void PreExitBegin()
	{
		UpdateManager.Remove(this, UpdateLayer.World);
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public virtual void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public virtual void ExitTransitionEnd() { }
	#endregion

	#region IUpdatable
	public virtual void Initialize()
	{
		spawnCoroutine = Services.CoroutineManager.StartCoroutine(Spawn());
	}

	public virtual void Cleanup()
	{
		Character.Cleanup();
		spawnCoroutine.Stop();
		spawnCoroutine = null;
		frozenCoroutine.Stop();
		frozenCoroutine = null;
		if (spawned)
		{
			OnDespawn();
		}
	}

	public virtual void Tick()
	{
		Character.Tick();
	}

	public virtual void LateTick()
	{
		Character.LateTick();
	}
	#endregion

	/// <summary>
	/// Called when the enemy need to be hidden: it stops spawning and no longer collides.
	/// </summary>
	public virtual void Stop()
	{
		spawnCoroutine.Stop();
		spawnCoroutine = null;
		StopChase();
		UnregisterColliders();
		Character.ShadowSprite.Visible = false;
	}

	protected virtual IEnumerator Spawn()
	{
		yield return Core.Utility.Coroutines.WaitForTime(Data.SpawnDelay);
		OnSpawn();
		spawnCoroutine = null;
	}

	protected virtual void OnSpawn()
	{
		spawned = true;
		Character.Collider.Register();
		if (_hurtBox != null)
		{
			_hurtBox.Register();
		}
	}

	protected virtual void OnDespawn()
	{
		spawned = false;
		StopChase();
		UnregisterColliders();
	}

	private void UnregisterColliders()
	{
		Character.Collider.Unregister();
		if (_hurtBox != null)
		{
			_hurtBox.Unregister();
		}
	}

	/// <summary>
	/// Walks at the player until it dies, despawns or stops, telling look the way it goes; freezing
	/// holds it.
	/// </summary>
	protected void ChasePlayer(System.Action<Direction> look)
	{
		chaseCoroutine = Services.CoroutineManager.StartCoroutine(Chasing(look));
	}

	private IEnumerator Chasing(System.Action<Direction> look)
	{
		while (true)
		{
			Vector2 toPlayer = Services.Player.Character.FeetPosition - Character.FeetPosition;
			if (!Character.IsKnocked && toPlayer != Vector2.zero)
			{
				look(Core.Utility.Position.GeneralDirectionFromVector(toPlayer));
				Character.Move(toPlayer.normalized);
			}
			yield return null;
		}
	}

	private void StopChase()
	{
		chaseCoroutine.Stop();
		chaseCoroutine = null;
	}

	/// <summary>
	/// Hurts the player whose body touches the enemy's, by the enemy's Damage and KnockBackForce.
	/// </summary>
	protected void BumpPlayer(RectCollider self, RectCollider other)
	{
		if ((self.CollisionTags & CollisionTags.Enemy) != 0 && (other.CollisionTags & CollisionTags.Player) != 0)
		{
			Vector2 force = (other.Center - self.Center).normalized * Data.KnockBackForce;
			Services.Player.Character.TakeDamage(Data.Damage, force, DamageType.Bump);
		}
	}

	protected virtual void OnTakeDamage(int damage, Vector2 knockForce, DamageType damageType) { }
	protected virtual void OnBodyCollision(RectCollider self, RectCollider other) { }
	public virtual void OnTeleport() { }

	#region Freezing
	/// <summary>
	/// Freezing a frozen enemy starts its freeze time over.
	/// </summary>
	public virtual void Freeze()
	{
		if (frozenCoroutine != null)
		{
			freezeCounter = 0f;
		}
		else if (IsAlive)
		{
			OnFreeze();
			frozenCoroutine = Services.CoroutineManager.StartCoroutine(Frozen());
		}
	}

	/// <summary>
	/// Counts FreezeTime at 1/60 a frame. Past FreezeShakeStartAtFraction the enemy shakes every
	/// second frame, harder as the thaw nears; then it thaws.
	/// </summary>
	protected virtual IEnumerator Frozen()
	{
		int frameCounter = 0;
		for (freezeCounter = 0f; freezeCounter < Data.FreezeTime; freezeCounter += Constants.Elapsed)
		{
			if (++frameCounter % Constants.FreezeShakeFrame == 0)
			{
				float shakeFraction = Mathf.Max(0f, freezeCounter / Data.FreezeTime - Data.FreezeShakeStartAtFraction);
				float magnitude = Data.FreezeShakeMinMagnitude + (Data.FreezeShakeMaxMagnitude - Data.FreezeShakeMinMagnitude) * shakeFraction;
				OnFreezeShake(shakeFraction == 0f ? Vector2.zero : UnityEngine.Random.insideUnitCircle * magnitude);
			}
			yield return null;
		}
		OnFreezeShake(Vector2.zero);
		frozenCoroutine = null;
		OnThaw();
	}

	protected virtual void OnFreeze()
	{
		if (chaseCoroutine != null)
		{
			chaseCoroutine.Pause();
		}
	}

	protected virtual void OnThaw()
	{
		if (chaseCoroutine != null)
		{
			chaseCoroutine.Resume();
		}
	}

	protected virtual void OnFreezeShake(Vector2 vector) { }

	/// <summary>
	/// A frozen enemy that is burned shatters and dies melting.
	/// </summary>
	public void Melt()
	{
		if (IsFrozen)
		{
			frozenCoroutine.Stop();
			frozenCoroutine = null;
			melting = true;
			Character.Kill();
		}
	}
	#endregion

	#region Death
	/// <summary>
	/// Launched by an inflating portal block: the enemy flies off and dies.
	/// </summary>
	public virtual void Launch()
	{
		launched = true;
		Character.Kill();
	}

	/// <summary>
	/// The death the Character reports: an override that does not call it (a boss between its
	/// phases) stays alive.
	/// </summary>
	protected virtual void OnDeath()
	{
		frozenCoroutine.Stop();
		frozenCoroutine = null;
		StopChase();
		UnregisterColliders();
		((Room)Services.World.ActiveRoom).CheckMonsterDoors();
		Services.CoroutineManager.StartCoroutine(Dying(melting ? MeltDieEffect() : launched ? FlyDieEffect() : NormalDieEffect()));
	}

	private IEnumerator Dying(IEnumerator dieEffect)
	{
		yield return dieEffect;
		PostDeathEffect();
		OnDied();
		// One that a boss threw leaves the room, as the old man does.
		if (SpawnedByBoss)
		{
			PreExitBegin();
			Destroy(gameObject, 2f);
		}
	}

	protected virtual void OnDied() { }

	protected virtual IEnumerator NormalDieEffect()
	{
		yield return Core.Utility.Coroutines.WaitForTime(Data.DieParticleDelay);
		Transform particles = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
		particles.position = Character.Collider.UnityCenter + new Vector3(Data.DeathEffectOffset.x, -Data.DeathEffectOffset.y);
		Destroy(particles.gameObject, 2f);
		yield return Core.Utility.Coroutines.WaitForTime(Data.DeathDelay);
	}

	/// <summary>
	/// Flies FlyDistance upward over FlyTime with a trail of smoke.
	/// </summary>
	protected virtual IEnumerator FlyDieEffect()
	{
		Transform particles = Services.ParticleSystemManager.CreateParticleSystem("EnemyFlySmoke", transform);
		Vector2 startPosition = Position2D.Position;
		yield return Core.Utility.Coroutines.DoActionForTime(Data.FlyTime, delegate(float t)
		{
			Position2D.Position = startPosition - new Vector2(0f, t * Data.FlyDistance);
		});
		Destroy(particles.gameObject);
		Character.IsVisible = false;
	}

	protected virtual IEnumerator MeltDieEffect()
	{
		Transform particles = Services.ParticleSystemManager.CreateParticleSystem("EnemyMelt", transform);
		particles.localPosition += new Vector3(Data.MeltOffset.x, -Data.MeltOffset.y);
		Character.ShadowSprite.Visible = false;
		yield return Core.Utility.Coroutines.WaitForTime(Data.DeathDelay);
	}

	/// <summary>
	/// Runs once a death: the death shake and, by PercentageOfHeartDrops, a heart. The base runs
	/// it after the die effect when the effect has not already.
	/// </summary>
	protected void PostDeathEffect()
	{
		if (postDeathDone)
		{
			return;
		}
		postDeathDone = true;
		Services.CameraEffects.Impact(Data.DeathShakeStrength, Data.DeathShakeNegation);
		if (_heartPrefab != null && UnityEngine.Random.Range(0f, 100f) < Data.PercentageOfHeartDrops)
		{
			((Heart)Instantiate(_heartPrefab)).Create(Character.Collider.UnityCenter, 1f);
		}
	}
	#endregion
}
