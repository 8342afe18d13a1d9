/*
 * Drives a non-hostile old man who reacts to being hit rather than fighting back. Collided sorts
 * each hit into a burning or plain stick, a bomb or an ice bullet, then ignores further hits for
 * 0.75 seconds, counted down in Tick. A burning stick starts a timed burn that ends in Explode,
 * which hides the man, notifies the active room and pulses an explosion collider. Ice starts the
 * Frozen coroutine, whose shake LateTick applies, until Thawed runs. Speech bubbles go through
 * CreateBubble, which waits for any previous bubble to end, and are skipped when SpawnedByBoss;
 * updates and the body collider are only registered between EnterTransitionEnd and
 * ExitTransitionEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Collision;
using Core.Utility;
using Coroutines;
using UnityEngine;
using World;
using World.Interfaces;

internal class OldMan : Enemy, IUpdatable, ITeleportable, IOldMan
{
	/// <summary>
	/// Text IDs for insane mode; when Insane is set, EnterTransitionEnd hands the whole array to
	/// TextFetcher.Fetch instead of the single MessageID.
	/// </summary>
	private static readonly string[] insaneTexts = new []
	{
		"OldManUseButtons",
		"OldManAboutBombs",
		"OldManTeleportation",
		"OldManHiddenRoom",
		"OldManFrozenPancakes",
		"OldManGlorifiedKey",
		"OldManHiddenInSnow",
		"OldManRelive",
		"OldManNoMoneyNoArrows",
		"OldManForeverDoor",
		"OldManDangerousStairs",
		"OldManRealJerk",
		"OldManTurnipsPush",
		"OldManMapsEqualsMaps",
		"OldManTheBossHasIt",
		"OldManBringHearts",
		"OldManDontDestroy",
		"OldManStrawMan",
		"OldManMasterCave",
		"OldManFoxJenny"
	};

	[SerializeField] private RectCollider		_bodyCollider;
	[SerializeField] private SpeechBubble		_speechBubblePrefab;
	/// <summary>
	/// Registered for a single frame near the end of Explode and unregistered the rest of the time.
	/// </summary>
	[SerializeField] private RectCollider		_explosionCollider;
	[SerializeField] private AudioSource[]		_oldManBurningSounds;
	[SerializeField] private AudioSource[]		_oldManExplodingSounds;
	[SerializeField] private AudioSource[]		_swingSounds;
	[SerializeField] private AudioSource[]		_stickDeflectSounds;

	/// <summary>
	/// Only created when not SpawnedByBoss, so every other use sits behind a SpawnedByBoss check
	/// or, in LateUpdate, a null check.
	/// </summary>
	private AudioSource loopSound;
	private SpeechBubble speechBubble;
	private SpriteAnimation spriteAnimation;
	private SpriteAnimation shadowSprite;
	/// <summary>
	/// A non-null frozenCoroutine is what IsFrozen reports; a non-null burningCoroutine keeps
	/// Burned from starting a second burn.
	/// </summary>
	private ICoroutineID frozenCoroutine, burningCoroutine;
	/// <summary>
	/// Seconds left during which Collided ignores every hit; set to 0.75 after each handled hit.
	/// </summary>
	private float ignoreCollisionTime;
	/// <summary>
	/// Rest offset of the sprite; LateTick adds shakeVector to it, so a zero shakeVector puts the
	/// sprite back in place.
	/// </summary>
	private Vector3 originalSpriteOffset;
	private Vector3 shakeVector;
	/// <summary>
	/// Seconds spent frozen so far; Freezed resets it to zero on a repeat hit, which restarts the
	/// full freeze time.
	/// </summary>
	private float freezeCounter;
	private bool _isAlive;

	public override bool IsFrozen { get { return frozenCoroutine != null; } }
	public override int UpdateOrder { get { return Constants.UpdateOrder.Sign; } }
	public override int StartOrder { get { return Constants.StartupOrder.Sign; } }
	public override bool IsAlive { get { return _isAlive; } }
	public override ObjectType Type { get { return ObjectType.Oldman; } }
	public bool Insane { get; set; }
	public string MessageID { get; set; }
	public SpriteAnimation ShadowSprite { get { return shadowSprite; } }
	/// <summary>
	/// Set once by ExitTransitionEnd so that a second call, e.g. after the boss path in Explode
	/// already ran it, does nothing.
	/// </summary>
	public bool Removing { get; private set; }
	public override Vector3 SparklePosition { get { return transform.position; } }

	public override void Cleanup()
	{
	}

	protected override void OnDespawn()
	{
		
	}

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		// The half-tile offset puts the man in the middle of his tile rather than on its corner.
		var worldPosition = Position.ToWorldPosition(tilePosition) + new Vector2(0.5f, 0.5f);
		Position2D.Set2DPositionAutoDepth(transform, worldPosition);
		spriteAnimation = Services.AnimationManager.CreateAnimation("OldMan", transform);
		spriteAnimation.PlaySingleFrame("Idle", 0);
		speechBubble = (SpeechBubble)Instantiate(_speechBubblePrefab);
		speechBubble.transform.parent = transform;
		// Read after the animation exists so the shake in LateTick is relative to the animation's
		// own offset.
		originalSpriteOffset = spriteAnimation.Transform.localPosition;
		shakeVector = Vector3.zero;
		shadowSprite = Services.AnimationManager.CreateAnimation("ShadowBlob", transform);
		shadowSprite.Play("Character");
		Position2D.SetDepth(shadowSprite.Transform, Constants.DepthOrder.Shadow);
		shadowSprite.Transform.localPosition = new Vector3(0f, 0.03f, 0f);
		shadowSprite.Transform.localScale = new Vector3(0.75f, 0.5f, 1f);
		shadowSprite.Alpha = 0.3f;
		_explosionCollider.Tag = this;
		_bodyCollider.Tag = this;
		_isAlive = true;

		// Boss-spawned old men get no looping swing sound.
		if (!SpawnedByBoss)
		{
			loopSound = Services.AudioManager.Play(_swingSounds, transform.position, AudioManager.AudioLayer.World);
			loopSound.transform.parent = transform;
			loopSound.transform.localPosition = Vector3.zero;
		}
	}

	protected override IEnumerator Spawn()
	{
		yield break;
	}

	public override void Stop()
	{
	}

	public override void Tick()
	{
		// Ignore collisions for a while after colliding, avoid getting hit multiple times.
		if (ignoreCollisionTime > 0f)
		{
			ignoreCollisionTime -= Constants.Elapsed;
		}
	}

	public override void LateTick()
	{
		// Runs every late tick, so the shake chosen by Frozen takes effect without Frozen touching
		// the transform.
		spriteAnimation.Transform.localPosition = originalSpriteOffset + shakeVector;
	}

	public void LateUpdate()
	{
		if (loopSound != null)
		{
			// Done in LateUpdate so the mapping is applied after the frame's movement.
			loopSound.transform.position = AudioManager.ToAudioPosition(loopSound.transform.position);
		}
	}

	/// <summary>
	/// Damaging colliders are checked first; an ice bullet only counts when the collider carries no
	/// damaging tag. A damaging collider that is neither a weapon nor a bomb is ignored and sets no
	/// timeout.
	/// </summary>
	public void Collided(RectCollider self, RectCollider other)
	{
		// Ignore any collisions if ignoring timeout active.
		if (ignoreCollisionTime > 0f)
		{
			return;
		}

		// Damage types.
		if ((other.CollisionTags & CollisionTags.Damaging) != 0)
		{
			// Stick burned or fire.
			MeleeWeapon meleeWeapon = other.Tag as MeleeWeapon;

			if (meleeWeapon != null)
			{
				if (meleeWeapon.IsBurning)
				{
					Burned();
				}
				else
				{
					Sticked();
				}
			
				// Ignore collisions for a while.
				ignoreCollisionTime = 0.75f;
				return;
			}

			Bomb bomb = other.Tag as Bomb;

			if (bomb != null)
			{
				Bombed();

				// Ignore collisions for a while.
				ignoreCollisionTime = 0.75f;
				return;
			}
		}
		
		// Freezing.
		else if ((other.CollisionTags & CollisionTags.IceBullet) != 0)
		{
			Freezed();

			// Ignore collisions for a while.
			ignoreCollisionTime = 0.75f;
		}
	}

	private void CreateBubble(string message)
	{
		// Boss-spawned old men never speak.
		if (SpawnedByBoss)
		{
			return;
		}
		
		// Runs as a coroutine because it has to wait for any current bubble to finish going away.
		Services.CoroutineManager.StartCoroutine(CreatingBubble(message));
	}

	private IEnumerator CreatingBubble(string message)
	{
		// Ask for removal in case there is an active bubble.
		RemoveBubble();
		yield return null; // Wait 1 frame for bubble creation in.
		yield return null; // Waiting for removal
		// Activation waits until the previous bubble reports Ended, so two messages never overlap.
		while (!speechBubble.Ended)
		{
			yield return null;
		}
		
		// Activate bubble.
		speechBubble.Activate(message);

		// Update position and tail.
		Vector3 centerPosition = new Vector3(_bodyCollider.Center.x, -_bodyCollider.Center.y, transform.position.z);
		// The collider center lives in the 2D space whose y is the negation of world y, so y is
		// flipped back before the bubble offset is added.
		speechBubble.transform.position = centerPosition + Constants.OldMan.SpeechBubbleOffset;
		Position2D.SetDepth(speechBubble.transform, Constants.DepthOrder.SpeechBubble);
		speechBubble.SetTail(transform);
	}

	/// <summary>
	/// quickRemove and autoDestroy are passed straight to SpeechBubble.Deactivate; both default to
	/// false.
	/// </summary>
	private void RemoveBubble(bool quickRemove = false, bool autoDestroy = false)
	{
		// Check if a bubble is active.
		if (speechBubble == null)
		{
			return;
		}

		// Deactivate bubble.
		speechBubble.Deactivate(quickRemove, autoDestroy);
	}

	/// <summary>
	/// Fire on a frozen old man only thaws him; he starts burning only when neither frozen nor
	/// already burning.
	/// </summary>
	private void Burned()
	{
		// Stop idle sound.
		if (!SpawnedByBoss)
		{
			loopSound.Stop();
		}

		// Unfreeze if frozen.
		if (IsFrozen)
		{
			Thawed();
		}

		// Burning coroutine.
		else if (burningCoroutine == null)
		{
			burningCoroutine = Services.CoroutineManager.StartCoroutine(Burning());
		}
	}

	/// <summary>
	/// Plays the burning animation and sound, counts BurnTimeBeforeImminentDeath down by
	/// Constants.Elapsed each frame, then starts Explode on this MonoBehaviour.
	/// </summary>
	private IEnumerator Burning()
	{
		// Update bubble.
		RemoveBubble();

		// Burning effect.
		spriteAnimation.Play("Burning");
		Services.AudioManager.PlayOneShot(_oldManBurningSounds, transform.position, AudioManager.AudioLayer.World);

		// Wait til the time arrives.
		float time = Constants.OldMan.BurnTimeBeforeImminentDeath;
		while (time > 0f)
		{
			time -= Constants.Elapsed;
			yield return null;
		}

		// Execute explosion.
		StartCoroutine(Explode());
	}

	/// <summary>
	/// _isAlive is cleared and the body collider unregistered before the active room checks its
	/// monster doors and the bombables at this position.
	/// </summary>
	private IEnumerator Explode()
	{
		// Explosion sound.
		Services.AudioManager.PlayOneShot(_oldManExplodingSounds, transform.position, AudioManager.AudioLayer.World);

		// Explosion particles.
		var emitter = Services.ParticleSystemManager.CreateParticleSystem("Explosion", transform);
		emitter.position += Constants.OldMan.ExplosionOffset;

		// Disable movement.
		_bodyCollider.Unregister();

		// Disable visuals.
		spriteAnimation.Visible = false;
		shadowSprite.Visible = false;
		RemoveBubble();
		_isAlive = false;

		// Tell room that we're burnt.
		var activeRoom = (Room)Services.World.ActiveRoom;
		// Sparkles toward each portal are drawn only while the room's monster triggers are not yet
		// all on.
		if (!activeRoom.MonsterTriggerGroup.IsAllTriggersOn)
		{
			// Do "teleporters turning on" effect.
			foreach (GameObject portalObject in activeRoom.MonsterTriggerGroup.PortalObjects)
			{
				// The portal position is shifted by (0.5, -0.5) in world space, which is its tile
				// center since world y is negated.
				Services.SparkleManager.CreateSingle(transform.position, portalObject.transform.position + new Vector3(0.5f, -0.5f), true);
			}
		}
		activeRoom.CheckMonsterDoors();
		
		// Update bombable.
		activeRoom.CheckBombables(Position2D.FromVector3(transform.position));

		// Activate explosion collider for one frame.
		_explosionCollider.Register();

		// Together with the Register call above, this yield keeps the explosion collider alive for
		// exactly one frame.
		yield return null;
		_explosionCollider.Unregister();

		// If spawned by boss then deactivate self.
		if (SpawnedByBoss)
		{
			// Boss-spawned old men run both exit steps at once, and the GameObject is destroyed
			// two seconds later.
			ExitTransitionBegin();
			ExitTransitionEnd();
			Destroy(gameObject, 2f);
		}
	}

	/// <summary>
	/// A hit while burning puts the fire out before freezing; a hit while already frozen only
	/// resets freezeCounter.
	/// </summary>
	private void Freezed()
	{
		// Stop idle sound.
		if (!SpawnedByBoss)
		{
			loopSound.Stop();
		}

		// If it's burning, extinguish it.
		if (burningCoroutine != null)
		{
			burningCoroutine.Stop();
			burningCoroutine = null;
		}

		if (frozenCoroutine != null)
		{
			// Just reset the counter.
			freezeCounter = 0f;
		}
		else
		{
			// Freeze animation.
			spriteAnimation.Play("Frozen");

			// Set speech bubble.
			CreateBubble(Services.TextFetcher.Fetch("OldManFrozen"));

			// Start frozen coroutine.
			frozenCoroutine = Services.CoroutineManager.StartCoroutine(Frozen());
		}
	}

	/// <summary>
	/// Counts freezeCounter up to FreezeTime, then calls Thawed. Every FreezeShakeFrame-th frame,
	/// once the elapsed fraction passes FreezeShakeStartFraction, it picks a random shake whose
	/// magnitude grows linearly with the fraction beyond the start: e.g. with a start fraction of
	/// 0.5, at 75% of the freeze shakeFraction is 0.25 and the magnitude is min + 0.25 × (max −
	/// min).
	/// </summary>
	protected override IEnumerator Frozen()
	{
		int frameCounter = 0;
		freezeCounter = 0f;

		while (freezeCounter < Constants.OldMan.FreezeTime)
		{
			freezeCounter += Constants.Elapsed;

			// Add variation of 30 fps for shaking.
			if (++frameCounter % Constants.FreezeShakeFrame == 0)
			{
				float fraction = freezeCounter / Constants.OldMan.FreezeTime;
				float shakeFraction = Mathf.Max(0f, fraction - Constants.OldMan.FreezeShakeStartFraction);

				// Shake vector.
				if (shakeFraction != 0f)
				{
					// The shake magnitudes come from the Turnip constants, not from OldMan ones.
					float delta = Constants.Turnip.FreezeShakeMaxMagnitude - Constants.Turnip.FreezeShakeMinMagnitude;
					float magnitude = Constants.Turnip.FreezeShakeMinMagnitude + delta * shakeFraction;
					shakeVector = UnityEngine.Random.insideUnitCircle * magnitude;
				}
			}

			yield return null;
		}

		Thawed();
	}

	/// <summary>
	/// Reached only while frozen (from Burned when IsFrozen, or at the end of Frozen), so
	/// frozenCoroutine is non-null here; clearing it makes IsFrozen false.
	/// </summary>
	private void Thawed()
	{
		// Play idle sound.
		if (!SpawnedByBoss)
		{
			loopSound.Play();
		}

		// Zeroing the shake lets LateTick return the sprite to its rest offset.
		shakeVector = Vector3.zero;
		frozenCoroutine.Stop();
		frozenCoroutine = null;

		// Idle animation.
		spriteAnimation.Play("Idle");

		// Vapor.
		var particles = Services.ParticleSystemManager.CreateParticleSystem("Vapor", gameObject.transform);
		particles.localPosition += new Vector3(-0.5f, 0.8f, 0f);

		// Unfrozen bubble.
		CreateBubble(Services.TextFetcher.Fetch("OldManThawed"));
	}

	/// <summary>
	/// A bomb only draws a complaint; it does not hurt the old man.
	/// </summary>
	private void Bombed()
	{
		// Stop idle sound.
		if (!SpawnedByBoss)
		{
			loopSound.Stop();
		}

		// Complaining bubble.
		CreateBubble(Services.TextFetcher.Fetch("OldManBombed"));
	}

	private void Sticked()
	{
		// Stop idle sound.
		if (!SpawnedByBoss)
		{
			loopSound.Stop();
		}

		// Special sentence if the stick was extinguished less than a second ago.
		if (Time.realtimeSinceStartup - ((Stick) Services.Player.Stick).ExtinguishTime < 1f)
		{
			CreateBubble(Services.TextFetcher.Fetch("OldManAlmostBurned"));
		}

		// Normal one.
		else
		{
			CreateBubble(Services.TextFetcher.Fetch("OldManSticked"));
		}
		
		// Spark.
		var sparkParticles = Services.ParticleSystemManager.CreateParticleSystem("BlockSpark", transform);
		sparkParticles.transform.position += new Vector3(-0.15f, 0.3f);

		// Play bump sound.
		Services.AudioManager.PlayOneShot(_stickDeflectSounds, transform.position, AudioManager.AudioLayer.World);
	}

	public override void DestroyVisuals(IRoom owningRoom)
	{
		// Quick removal with autoDestroy so the bubble goes away along with the visuals.
		RemoveBubble(true, true);
		spriteAnimation.Destroy();
		shadowSprite.Destroy();

		if (!SpawnedByBoss)
		{
			Destroy(loopSound);
		}
	}

	public override void EnterTransitionBegin()
	{
		spriteAnimation.Play("Idle");
	}

	public override void EnterTransitionTick(float f)
	{
	}

	/// <summary>
	/// Ticks, collisions and the opening message only start once the enter transition ends;
	/// ExitTransitionEnd undoes both registrations.
	/// </summary>
	public override void EnterTransitionEnd()
	{
		// Register for updates.
		UpdateManager.Add(this, UpdateLayer.World);

		// Create initial message.
		if (Insane)
		{
			CreateBubble(Services.TextFetcher.Fetch(insaneTexts));
		}
		else if (!string.IsNullOrEmpty(MessageID))
		{
			CreateBubble(Services.TextFetcher.Fetch(MessageID));
		}

		// Register collider.
		_bodyCollider.Register();
		// Unsubscribed again in ExitTransitionEnd.
		_bodyCollider.CollisionCallback += Collided;
	}

	public override void PreExitBegin()
	{
	}

	/// <summary>
	/// Stops the burn so Explode does not start during the exit, and lets the bubble destroy itself
	/// once deactivated.
	/// </summary>
	public override void ExitTransitionBegin()
	{
		// Stop burning.
		burningCoroutine.Stop();

		// Activate quick bubble remove.
		RemoveBubble(false, true);
	}

	public override void ExitTransitionEnd()
	{
		// Guards against undoing the registrations twice.
		if (Removing)
		{
			return;
		}

		Removing = true;

		// Stop updating.
		UpdateManager.Remove(this, UpdateLayer.World);

		// Unregister collider.
		_bodyCollider.Unregister();
		_bodyCollider.CollisionCallback -= Collided;
	}

	/// <summary>
	/// Removes the bubble quickly and runs Teleported, which moves the man to the tile and shows
	/// the teleported message.
	/// </summary>
	public void Teleport(Point tile)
	{
		// Quick remove.
		RemoveBubble(true);

		// Start teleport.
		Services.CoroutineManager.StartCoroutine(Teleported(tile, Services.TextFetcher.Fetch("OldManTeleported")));
	}

	public override void Launch()
	{
		// Quick remove.
		RemoveBubble(true);

		// Flying effect.
		Services.CoroutineManager.StartCoroutine(FlyDieEffect());
	}

	/// <summary>
	/// Spawns smoke at the current position, then for FlyTime moves the man and the smoke together,
	/// lowering the 2D y by t × FlyHeight, which raises him in world space since 2D y is negated
	/// world y.
	/// </summary>
	protected override IEnumerator FlyDieEffect()
	{
		var particles = Services.ParticleSystemManager.CreateParticleSystem("EnemyFlySmoke");
		Vector2 startPosition = new Vector2(transform.position.x, -transform.position.y);
		Position2D.Set2DPosition(particles, startPosition, Constants.DepthOrder.EnemyFlySmokeParticle);

		yield return Core.Utility.Coroutines.DoActionForTime(Constants.OldMan.FlyTime, delegate(float t)
		{
			Vector2 position = new Vector2(startPosition.x, startPosition.y - t * Constants.OldMan.FlyHeight);
			Position2D.Set2DPositionAutoDepth(transform, position);
			Position2D.Set2DPositionNoDepthChange(particles, position);
		});

		// Destroy particles.
		ParticleEmitter[] emitters = particles.GetComponentsInChildren<ParticleEmitter>();
		// After the flight the emitters stop emitting, and the particle object is destroyed after
		// the longest particle lifetime (maxEnergy), so particles already in the air finish.
		float highestTTL = 0f; 
		foreach (var emitter in emitters)
		{
			emitter.emit = false;
			highestTTL = Math.Max(highestTTL, emitter.maxEnergy);
		}
		Destroy(particles.gameObject, highestTTL);
	}

	/// <summary>
	/// Unlike CreatingBubble, this activates the bubble at once without waiting for the previous
	/// one to end; Teleport has already asked for a quick removal.
	/// </summary>
	private IEnumerator Teleported(Point tile, string message)
	{
		// Set new position.
		Vector2 position = Position.ToWorldPosition(tile) + new Vector2(0.5f, 0.5f);
		Position2D.Set2DPositionAutoDepth(transform, position);

		if (!SpawnedByBoss)
		{
			// Set speech bubble.
			speechBubble.Activate(message);

			// Update position and tail.
			Vector3 centerPosition = new Vector3(_bodyCollider.Center.x, -_bodyCollider.Center.y, transform.position.z);
			speechBubble.transform.position = centerPosition + Constants.OldMan.SpeechBubbleOffset;
			Position2D.SetDepth(speechBubble.transform, Constants.DepthOrder.SpeechBubble);
			speechBubble.SetTail(transform);
		}

		yield return null;
	}
}
