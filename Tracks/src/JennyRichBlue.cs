using System;
using System.Collections;
using UnityEngine;
using Coroutines;
using Random = UnityEngine.Random;
using Core;
using Core.Utility;
using Constants = Core.Constants;
using Core.Collision;
using World;
using World.Interfaces;

/// <summary>
/// Controls the blue jenny
/// </summary>
public class JennyRichBlue : Enemy {
    [SerializeField]
    private Laser _laserPrefab;
    [SerializeField]
    private AudioSource[] _chargeSounds;
    [SerializeField]
    private AudioSource[] _dizzySounds;
    [SerializeField]
    private AudioSource[] _shootsSounds;
    [SerializeField]
    private AudioSource[] _startsChargingSounds;

    private ICoroutineID moveCoroutine;
    private Direction moveDirection;
    private Vector2 originalAnimatorLocalPosition;
    private float attackCooldown;
    private bool wasFrozen;
    private bool shootMode;

    private AudioSource loopSound;

    /// <summary>
    /// Gets the jenny animator
    /// </summary>
    public JennyAnimator Animator {
        get; private set;
    }

    /// <summary>
    /// True if the jenny is attacking
    /// </summary>
    public bool IsAttacking {
        get; private set;
    }

    /// <summary>
    /// Gets true if we can move
    /// </summary>
    private bool CanMove {
        get {
            return !Character.IsKnocked && !IsAttacking;
        }
    }

    /// <summary>
    /// Gets the update priority order
    /// </summary>
    public override int UpdateOrder {
        get { return Constants.UpdateOrder.Jenny; }
    }

    /// <summary>
    /// Gets the start priority order
    /// </summary>
    public override int StartOrder {
        get { return Constants.StartupOrder.Jenny; }
    }
    
    /// <summary>
    /// Gets the type of this object
    /// </summary>
    public override ObjectType Type {
        get { return ObjectType.JennyRichBlue; }
    }

    /// <summary>
    /// Creates the visual components. This is called when parenting occour
    /// </summary>
    /// <param name="tilePosition">Position in the room grid</param>
    /// <param name="owningRoom">The room that owns this object</param>
    public override void CreateVisuals(Point tilePosition, IRoom owningRoom) {
        base.CreateVisuals(tilePosition, owningRoom);
        Animator = new JennyAnimator();
        Animator.Create("JennyRichBlue", transform);
        Set(Constants.JennyRichBlue, Animator.GameObject, false);
    }

    /// <summary>
    /// Initializes the object
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        originalAnimatorLocalPosition = Animator.GameObject.transform.localPosition;
    }

    /// <summary>
    /// Cleans up the component
    /// </summary>
    public override void Cleanup() {
        base.Cleanup();
        Animator.Destroy();
    }

    /// <summary>
    /// Called when the enemy has been spawned
    /// </summary>
    protected override void OnSpawn() {
        base.OnSpawn();
        moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
        IsAttacking = false;
    }

    /// <summary>
    /// Despawns the object
    /// </summary>
    protected override void OnDespawn() {
        base.OnDespawn();
        moveCoroutine.Stop();
        moveCoroutine = null;

        if (loopSound != null) {
            Destroy(loopSound.gameObject);
        }
    }

    /// <summary>
    /// Called when the enemy need to be hidden
    /// </summary>
    public override void Stop() {
        base.Stop();
        Animator.IsVisible = false;
        moveCoroutine.Stop();
        moveCoroutine = null;
    }

    /// <summary>
    /// Ticks the object
    /// </summary>
    public override void Tick() {
        base.Tick();
        Services.CutsceneManager.Trigger(CutsceneTrigger.BlueKnightJennyCutscene, Character.Collider.Center, frequency: 0.25f);
    }

    /// <summary>
    /// Walks in random legal directions for random lengths; while walking, a spent attack cooldown
    /// triggers an attack burst followed by a dizzy phase.
    /// </summary>
    private IEnumerator Move() {
        Animator.Play();
        Character.IsVisible = true;
        float moveTime = 0f;
        bool wasBlocked = false;
        attackCooldown = Constants.JennyRichBlue.AttackCooldown;

        while (true) {
            Animator.State = JennyAnimation.Walk;
            moveDirection = FindNewWalkDirection(wasBlocked);
            Animator.LookDirection = moveDirection;
            moveTime = GetNewMoveTime();
            wasBlocked = false;

            while (moveTime > 0f) {
                moveTime -= Constants.Elapsed;
                if (!CanMove) {
                    break;
                }
                // While the player is invincible the Player tag is removed for this move only, so
                // the jenny walks through rather than being blocked.
                CollisionTags oldTags = Character.Collider.CollidesWithTags;
                if (Services.Player.Character.IsInvincible) {
                    Character.Collider.CollidesWithTags &= ~CollisionTags.Player;
                }
                // A blocked move restores the tags before its break, as the move below does.
                if (!Character.Move(moveDirection, 0f)) {
                    Character.Collider.CollidesWithTags = oldTags;
                    wasBlocked = true;
                    break;
                }
                Character.Collider.CollidesWithTags = oldTags;

                // Check if we must do an attack
                if (attackCooldown < 0f) {
                    // Attack can return early when frozen; the charge loop sound is destroyed
                    // either way before the dizzy phase.
                    yield return Attack();
                    // Also after an attack that a freeze cut short.
                    IsAttacking = false;
                    if (loopSound != null) {
                        Destroy(loopSound.gameObject);
                    }
                    yield return Confused();
                } else {
                    attackCooldown -= Constants.Elapsed;
                }

                yield return null;
            }
            
            // Handle being knocked back or some other attack
            if (Character.IsKnocked) {
                // Waits out knockback, then picks a fresh direction.
                while (Character.IsKnocked) {
                    yield return null;
                }
                continue;
            }

            // Tick
            yield return null;
        }
    }

    private IEnumerator Attack() {
        IsAttacking = true;
        loopSound = Services.AudioManager.Play(_chargeSounds, transform.position);
        Services.AudioManager.PlayOneShot(_startsChargingSounds, transform.position);

		wasFrozen = false;
		// Faces the player's general direction for the charge.
		moveDirection = Position.GeneralDirectionFromVector(Services.Player.Character.Center - Character.Center);
		Animator.LookDirection = moveDirection;
		Animator.State = JennyAnimation.Attack;
		float animationLength = Animator.GetCurrentAnimationSettings().Length;
		float counter = 0;
		// Burst count is 1 to 4.
		int shootTimes = Random.Range(0, int.MaxValue)%4 + 1;

		// Each wait lasts one attack-animation length; wasFrozen, set by OnFreeze, aborts the
		// whole attack while leaving attackCooldown unchanged.
		while ((counter += Constants.Elapsed) < animationLength) {
			if (wasFrozen) {
				wasFrozen = false;
				yield break;
			}
			yield return null;
		}

		for (int v = 0; v < shootTimes; v++) {
			// shootMode flips each volley and persists across attacks, alternating axis-aligned
			// and diagonal crosses.
			shootMode = !shootMode;
			counter = 0;
			while ((counter += Constants.Elapsed) < animationLength) {
				if (wasFrozen) {
					wasFrozen = false;
					yield break;
				}
				yield return null;
			}

			for (int i = 0; i < 4; i++) {
				Laser laser = Instantiate(_laserPrefab) as Laser;
				// Four lasers at 90 degree spacing: 0, 90, 180, 270 degrees, or 45, 135, 225, 315
				// when rotated by PI/4.
				float angle = 2f*Mathf.PI*i/4f;
				if (shootMode) {
					angle += Mathf.PI/4f;
				}
				Vector2 direction = new Vector2((float) Math.Cos(angle), (float) Math.Sin(angle));
				laser.Fire(direction, Character.Collider.Center);
			    Services.AudioManager.PlayOneShot(_shootsSounds, transform.position);
			}

			counter = 0;
			while ((counter += Constants.Elapsed) < animationLength) {
				if (wasFrozen) {
					wasFrozen = false;
					yield break;
				}
				yield return null;
			}

			yield return null;
		}

		// Cooldown is only reset after a complete burst.
		attackCooldown = Constants.JennyRichBlue.AttackCooldown;
		IsAttacking = false;
		Animator.State = JennyAnimation.Walk;
    }

    private IEnumerator Confused() {
        loopSound = Services.AudioManager.Play(_dizzySounds, transform.position);

        Animator.State = JennyAnimation.Special;
        // Dizzy lasts 1 to 2 seconds.
        float counter = 1 + Random.Range(0f, 1f) * 1f;
        float startVolume = loopSound.volume;

        while (counter > 0) {
            counter -= Constants.Elapsed;
            // Over the last 0.3 seconds the volume ramps linearly to zero; at 0.15 seconds left it
            // is half the start volume.
            if (counter < 0.3f && loopSound != null) {
                loopSound.volume = Misc.LinearStep(0f, startVolume, counter / 0.3f);
            }
            yield return null;
        }
        Animator.State = JennyAnimation.Walk;

        if (loopSound != null) {
            Destroy(loopSound.gameObject);
        }
    }

	private float GetNewMoveTime() {
		return Random.Range(Constants.JennyRichBlue.MinWalkTime, Constants.JennyRichBlue.MaxWalkTime);
	}

	/// <summary>
	/// Tries all four directions from a random start and returns the first where one frame's step
	/// fits; after a block, the blocked direction is skipped. If none fit, any direction is
	/// returned.
	/// </summary>
	private Direction FindNewWalkDirection(bool wasBlocked) {
		// Get a random direction we can go too
		int startDirection = Random.Range(0, 4);
		for (int i = 0; i < 4; i++) {
			int next = (startDirection + i) % 4;

			// Avoid trying to go back if we got blocked
			if (wasBlocked && next == (int)moveDirection) {
				continue;
			}

			// Try moving in this direction
			Vector2 move = Position.GetVectorFromDirection((Direction)next)*(Constants.JennyRichBlue.MoveSpeed*Constants.Elapsed);
			Vector2 newPosition = Position2D.Position + move;

			// Check if we can go to this position
			if (CollisionManager.CanColliderBeHere(Character.Collider, newPosition, false)) {
				// Found a suitable direction
				return (Direction)next;
			}
		}

		// If we reach this position, it means we are surrounded by walls, so just walk whatever we want
		return (Direction)Random.Range(0, 4);
	}

	private Direction GetPlayerDirection() {
		Vector2 diff = Services.Player.Character.Center - Character.Center;
		if (Math.Abs(diff.x) > Math.Abs(diff.y)) {
			if (diff.x > 0f) {
				return Direction.Right;
			}
			return Direction.Left;
		}
		if (diff.y > 0f) {
			return Direction.Down;
		}
		return Direction.Up;
	}

    /// <summary>
    /// Called when a body collision occour
    /// </summary>
    /// <param name="self">Self collider</param>
    /// <param name="other">Object that is colliding with this object</param>
    protected override void OnBodyCollision(RectCollider self, RectCollider other) {
        base.OnBodyCollision(self, other);
        // No contact damage while frozen, attacking or knocked, or from non-player colliders.
        if (IsFrozen || (other.CollisionTags & CollisionTags.Player) == 0 || IsAttacking || Character.IsKnocked) {
            return;
        }
        Vector2 knockBackDirection = (other.Center - self.Center).normalized;
        // Knockback force reuses the Titan constant.
        Vector2 knockBackForce = knockBackDirection * Constants.Titan.KnockBackForce;
        Services.Player.Character.TakeDamage(Constants.JennyRichBlue.Damage, knockBackForce, DamageType.Bump);
    }

    /// <summary>
    /// Called when the object has been freezed
    /// </summary>
    protected override void OnFreeze() {
        base.OnFreeze();
        Animator.State = JennyAnimation.Frozen;
        moveCoroutine.Pause();
        // Tells a running Attack to abort on resume.
        wasFrozen = true;

        if (loopSound != null) {
            Destroy(loopSound.gameObject);
        }
    }

    /// <summary>
    /// Called when the object is thawed (stopped being freezed)
    /// </summary>
    protected override void OnThaw() {
        base.OnThaw();
        Animator.State = JennyAnimation.Walk;
        // Undoes the freeze shake offset.
        Animator.GameObject.transform.localPosition = originalAnimatorLocalPosition;
        if (moveCoroutine != null) {
            moveCoroutine.Resume();
        }
    }

    /// <summary>
    /// Called to make the freeze shake vector
    /// </summary>
    /// <param name="vector">Shake vector</param>
    protected override void OnFreezeShake(Vector2 vector) {
        base.OnFreezeShake(vector);
        Animator.GameObject.transform.localPosition = originalAnimatorLocalPosition + vector;
    }

    /// <summary>
    /// Called when the object dies
    /// </summary>
    protected override void OnDeath() {
        base.OnDeath();
        moveCoroutine.Stop();
        Services.ProfileManager.ActiveProfile.JennysKilled++;
        GlobalProfile.Instance.JennysKilled++;
    }

	protected override IEnumerator FlyDieEffect() {
		Animator.Pause();
		return base.FlyDieEffect();
	}

	/// <summary>
    /// Makes the normal die effect
    /// </summary>
    protected override IEnumerator NormalDieEffect() {
        if (loopSound != null) {
            Destroy(loopSound.gameObject);
        }

        Animator.State = JennyAnimation.Die;
        yield return base.NormalDieEffect();

        // Waits for the die animation after the base effect, then hides it.
        while (!Animator.IsDone) {
            yield return null;
        }
        Animator.Color = Color.clear;
    }

	protected override IEnumerator MeltDieEffect() {
		Animator.IsVisible = false;
		return base.MeltDieEffect();
	}
}
