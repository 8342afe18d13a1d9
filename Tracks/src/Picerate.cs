/*
 * Runs a picerate enemy that wanders, bobs, attacks the player on contact and blocks hits from the
 * side it faces. OnSpawn starts Move and Bobbing; Move owns a looping movement sound and walks in
 * a fresh direction for random spans. OnBodyCollision sets IsAttacking when the player's hurt box
 * touches it, which breaks the walk loop so Move runs Attack and waits for it. Block pauses Move,
 * cancels any attack and runs Blocking, which resumes Move when done. Until then, blockCoroutine
 * stays set and keeps further blocks out. OnDespawn and Stop tear down whichever coroutines are
 * still set.
 */
using Coroutines;
using Core;
using Core.Collision;
using Core.ConstantTypes;
using Core.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using World;
using World.Interfaces;

public class Picerate : Enemy, IBlockableEnemy
{
    [SerializeField]
    private AudioSource[] _attackSound;
	[SerializeField]
	private AudioSource[] _moveSound;
	[SerializeField]
	private AudioSource[] _blockStickSounds;
	[SerializeField]
	private AudioSource[] _blockSwordSounds;


	/// <summary>
	/// Looping movement sound created by Move and parented to this object; it is paused during
	/// attacks and in Stop, and destroyed in OnDespawn.
	/// </summary>
	private AudioSource loopSound;

	private ICoroutineID moveCoroutine;
	private ICoroutineID blockCoroutine;
	private ICoroutineID bobbingCoroutine;
	private ICoroutineID attackCoroutine;
    private Direction moveDirection;
    private SpriteAnimation sprite;

    /// <summary>
    /// False while knocked back or attacking; checked at the top of each walking frame.
    /// </summary>
    private bool CanMove { get { return !this.Character.IsKnocked && !this.IsAttacking; } }
    public bool IsAttacking { get; private set; }

    public override int UpdateOrder => Constants.UpdateOrder.Picerate;

    public override int StartOrder => Constants.StartupOrder.Picerate;

    public override ObjectType Type { get { return ObjectType.Picerate; } }

    /// <summary>
    /// Blocks only when the player lies in the direction the picerate is facing.
    /// </summary>
    public bool CanBlock { get { return this.CheckIfFacingIttle(); } }


	#region Lifecycle

	/// <summary>
	/// Initializes a newly created enemy minion.
	/// </summary>
	public override void CreateVisuals(Point tilePosition, IRoom owningRoom) {
        base.CreateVisuals(tilePosition, owningRoom);

        sprite = Services.AnimationManager.CreateAnimation("Picerate", this.transform);
        Set(Constants.Picerate, gameObject, isVisible: false);
    }

    /// <summary>
    /// Initializes the enemy for the level.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Cleans up the enemy after the level.
    /// </summary>
    public override void Cleanup()
    {
        base.Cleanup();
        sprite.Destroy();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        // Start the AI for the picerate.
		moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
		bobbingCoroutine = Services.CoroutineManager.StartCoroutine(Bobbing());

        IsAttacking = false;
    }

    protected override void OnDespawn()
    {
        base.OnDespawn();

		// loopSound exists only once Move has run its first frame.
		if (loopSound != null) {
			GameObject.Destroy(loopSound.gameObject);
		}

		moveCoroutine.Stop();
        moveCoroutine = null;

		bobbingCoroutine.Stop();
		bobbingCoroutine = null;

		// The attack and block coroutines are set only while in use, so either may be null here.
		if (attackCoroutine != null) {
			attackCoroutine.Stop();
			attackCoroutine = null;
		}

		if (blockCoroutine != null) {
			blockCoroutine.Stop();
			blockCoroutine = null;
		}
	}

    /// <summary>
    /// Stops the enemy's AI.
    /// </summary>
    public override void Stop()
    {
        base.Stop();

        sprite.Visible = false;

		moveCoroutine.Stop();
        moveCoroutine = null;
		if (loopSound != null) {
			loopSound.Pause();
		}

		if (blockCoroutine != null) {
			blockCoroutine.Stop();
			blockCoroutine = null;
		}

		if (attackCoroutine != null) {
			attackCoroutine.Stop();
			attackCoroutine = null;
		}
	}

    #endregion

    public override void Tick()
    {
        base.Tick();
	}
	void LateUpdate() {
		if (this.loopSound != null) {
			// Each frame the loop sound's world position is passed through
			// AudioManager.ToAudioPosition and written back.
			this.loopSound.transform.position = AudioManager.ToAudioPosition(this.loopSound.transform.position);
		}
	}

	private IEnumerator Bobbing() {
		float counter = 0f;
		// Bobs around the sprite's local y at start. counter grows by Constants.OneOverTwenty per
		// frame and wraps at 2π, and the offset is sin(counter) × 0.08, so the sprite moves at
		// most 0.08 above or below startY.
		float startY = this.sprite.Transform.localPosition.y;

		while (true) {
			counter += Constants.OneOverTwenty;
			if (counter > Mathf.PI * 2f) {
				counter -= Mathf.PI * 2f;
			}

			Vector3 pos = this.sprite.Transform.localPosition;

			float sin = Mathf.Sin(counter) * 0.08f;

			pos.y = startY + sin;

			this.sprite.Transform.localPosition = pos;

			yield return null;
		}
	}

    /// <summary>
    /// Controls the enemy AI.
    /// </summary>
    private IEnumerator Move()
    {
		this.loopSound = Services.AudioManager.Play(this._moveSound, this.transform.position);
		this.loopSound.transform.parent = this.transform;
		this.loopSound.transform.localPosition = Vector3.zero;


		this.Character.IsVisible = true;

		// Walk for a period of time.
		float moveTime = 0.0f;
        bool wasBlocked = false;
		
        // Play walk animation.
        sprite.Play("Walk" + moveDirection.ToString());

        while (true)
        {
			Direction newDirection = this.FindNewWalkDirection(wasBlocked);
			this.moveDirection = newDirection;
			// Restarts the walk animation only when the direction changed, so keeping the same
			// direction does not reset the animation.
			if (this.sprite.PackedSprite.GetAnim("Walk" + newDirection).index != sprite.PackedSprite.CurAnimIndex) {
				sprite.Play("Walk" + moveDirection.ToString());
			}

			moveTime = this.GetNewMoveTime();
            // wasBlocked has been consumed by FindNewWalkDirection above, so it is reset for the
            // next span.
            wasBlocked = false;

            while (moveTime > 0)
            {
                moveTime -= Constants.Elapsed;

                //Don't do anything if knocked
				if (!this.CanMove) {
					break;
				}

                //Ignore the player while he is invincible
				CollisionTags oldTags = this.Character.Collider.CollidesWithTags;
				if (Services.Player.Character.IsInvincible) {
					this.Character.Collider.CollidesWithTags &= ~CollisionTags.HurtBox;
				}

                //Check if he wasn't able to move
                if (!this.Character.Move(moveDirection, 0.0f))
                {
                    wasBlocked = true;
					this.Character.Collider.CollidesWithTags = oldTags;
					break;
                }

				this.Character.Collider.CollidesWithTags = oldTags;

				yield return null;
            }

			//Wait to get out of knockback
			if (this.Character.IsKnocked) {
				while (this.Character.IsKnocked) {
					yield return null;
				}

				continue; //Get a new walk direction
			}

			// The movement loop sound stays silent for the length of the attack.
			this.loopSound.Pause();
            if (IsAttacking)
            {
				this.attackCoroutine = Services.CoroutineManager.StartCoroutine(Attack());
				// The wait ends when Attack finishes or when Block stops it.
				while (this.attackCoroutine.Active) {
					yield return null;
                }
            }
			this.loopSound.Play();

			yield return null;
        }
    }

    private IEnumerator Attack()
    {
        // Turns toward the player's general direction and stores it in moveDirection, so CanBlock
        // compares against it during the attack.
        moveDirection = (Position.GeneralDirectionFromVector(Services.Player.Character.Center - Character.Center));
		
		Vector2 knockBackForce = moveDirection.GetVectorFromDirection() * Constants.JennyRichGreen.KnockBackForce;
		Services.AudioManager.PlayOneShot(this._attackSound, this.transform.position);
		// Play attack animation.
		string animationName = "Attack" + moveDirection.ToString();
		float attackLength = sprite.GetAnimation(animationName).Length;
		sprite.Play(animationName);

        // Damage lands 40% into the animation and the remaining 60% is waited out; a 1-second
        // animation hits at 0.4 s and ends at 1.0 s. The hit depends on timing only, with no new
        // collision test.
        yield return Core.Utility.Coroutines.WaitForTime(attackLength * 0.4f);

        Services.Player.Character.TakeDamage(Constants.JennyRichGreen.Damage, knockBackForce, DamageType.Sword);

        yield return Core.Utility.Coroutines.WaitForTime(attackLength * 0.6f);

        // Clearing this lets CanMove become true again for the next walk.
        IsAttacking = false;
    }
    
    private float GetNewMoveTime()
	{
		return UnityEngine.Random.Range(Constants.JennyRichGreen.MinWalkTime, Constants.JennyRichGreen.MaxWalkTime);
	}

    private Direction FindNewWalkDirection(bool wasBlocked)
    {
        // Random start and cyclic order. When blocked, the current direction is skipped, and each
        // candidate is tested one frame of movement at JennyRichGreen speed away. If no direction
        // fits, a random one is returned.
        int startingDirection = UnityEngine.Random.Range(0, 4);
        for (int i = 0; i < 4; ++i)
        {
            int currentDirection = (startingDirection + i) % 4;
            if (wasBlocked && currentDirection == (int)moveDirection)
            {
                continue;
            }

            Vector2 displacement =
                Position.GetVectorFromDirection((Direction)currentDirection) *
                (Constants.JennyRichGreen.MoveSpeed * Constants.Elapsed);
            Vector2 testPosition = Position2D.Position + displacement;
            if (CollisionManager.CanColliderBeHere(Character.Collider, testPosition, false))
            {
                return (Direction)currentDirection;
            }
        }

        return (Direction)UnityEngine.Random.Range(0, 4);
    }

    private Direction GetPlayerDirection()
    {
		Vector2 playerVector = Services.Player.Character.Center - Character.Center;
		// Chooses by dominant axis, with ties going to the vertical branch; for example, (3, -5)
		// has |3| < |5| and y < 0, giving Down.
		if (Math.Abs(playerVector.x) > Math.Abs(playerVector.y))
		{
			if (playerVector.x > 0)
			{
				return Direction.Right;
			}
			else
			{
				return Direction.Left;
			}
		}
		else
		{
			if (playerVector.y > 0)
			{
				return Direction.Up;
			}
			else
			{
				return Direction.Down;
			}
		}
    }

    public bool CheckIfFacingIttle()
    {
        return this.GetPlayerDirection() == this.moveDirection;
    }

    public void Block()
    {
		// Ignored while a block is already running or the picerate is invincible.
		if (blockCoroutine == null && !this.Character.IsInvincible) {
			if (moveCoroutine != null) {
				moveCoroutine.Pause();
			}
			// A stopped attack never reaches its own reset, so IsAttacking is cleared here.
			if (attackCoroutine != null && attackCoroutine.Active) {
				attackCoroutine.Stop();
			}
			IsAttacking = false;
			blockCoroutine = Services.CoroutineManager.StartCoroutine(Blocking());
			if (Services.Player.CurrentWeapon as Stick != null) {
				Services.AudioManager.PlayOneShot(this._blockStickSounds, this.transform.position);
			} else {
				Services.AudioManager.PlayOneShot(this._blockSwordSounds, this.transform.position);
			}
		}
    }

    private IEnumerator Blocking()
    {
        // The block pose lasts the Block animation's full length. Afterwards the walk animation
        // and Move resume, and blockCoroutine is nulled so another block can start.
        Services.ParticleSystemManager.CreateParticleSystem("BlockSpark", transform);
		string animationName = "Block" + moveDirection.ToString();

		// Play attack animation.
		float attackLength = sprite.GetAnimation(animationName).Length;
		sprite.Play(animationName);

		yield return Core.Utility.Coroutines.WaitForTime(attackLength);

		sprite.Play("Walk" + moveDirection.ToString());

		if (moveCoroutine != null) {
			moveCoroutine.Resume();
		}

		blockCoroutine = null;
    }

    protected override void OnTakeDamage(int damage, Vector2 knockForce, DamageType damageType)
    {
        base.OnTakeDamage(damage, knockForce, damageType);
        
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        moveCoroutine.Stop();
	}

	public override void Launch() {
		base.Launch();
	}

	protected override void OnBodyCollision(RectCollider self, RectCollider other) {
        base.OnBodyCollision(self, other);

        // If we touch the player, we should start attacking. :D
        if (!this.IsFrozen && (other.CollisionTags & CollisionTags.HurtBox) != 0 && !IsAttacking && !this.Character.IsKnocked && !Services.Player.Character.IsInvincible)
        {
            IsAttacking = true;
        }
    }

	#region Death Effects

	protected override IEnumerator FlyDieEffect() {
		// With no yield here, this method is not an iterator, so PauseAnim runs at the call and
		// the base effect is returned unchanged.
		this.sprite.PackedSprite.PauseAnim();
		return base.FlyDieEffect();
	}

	protected override IEnumerator NormalDieEffect() {

		// Hides the sprite and spawns melt particles before the base effect; afterwards the sprite
		// is set to the DeadEnemies depth.
		this.sprite.Visible = false;

        Services.ParticleSystemManager.CreateParticleSystem("EnemyMelt", transform);

        yield return base.NormalDieEffect();

        Position2D.SetDepth(this.sprite.GameObject.transform, Constants.DepthOrder.DeadEnemies); //Put the dead eye thing above the grass
	}

	#endregion
}
