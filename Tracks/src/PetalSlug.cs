/*
 * Runs a petal slug enemy that alternates between wandering and firing a ring of thorns. OnSpawn
 * starts the Move coroutine, which walks in one direction for a random time and turns when
 * blocked. It then lets the Idle animation finish, replays it once as a wind-up, plays Fire and
 * shoots eight thorns before starting over. Tick plays a footstep whenever Idle wraps to frame 0.
 * CanBlock is always true, and Block only makes a spark and a deflect sound.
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

public class PetalSlug : Enemy, IBlockableEnemy
{
    [SerializeField]
    private Thorn _thornPrefab;

    [SerializeField]
    private AudioSource[] _stickDeflectSounds;
    [SerializeField]
    private AudioSource[] _swordDeflectSounds;
    [SerializeField]
    private AudioSource[] _chargingSounds;
    [SerializeField]
    private AudioSource[] _shootingSounds;
    [SerializeField]
    private AudioSource[] _movementSounds;

    private ICoroutineID moveCoroutine;
    private Direction moveDirection;
    private SpriteAnimation sprite;
    private Transform blockTransform;

	/// <summary>
	/// Idle frame seen on the previous tick; starting at -1 lets the first tick that sees frame 0
	/// play a footstep.
	/// </summary>
	private int currentFrame = -1;

    public override int UpdateOrder => Constants.UpdateOrder.PetalSlug;
	public override int StartOrder => Constants.StartupOrder.PetalSlug;
    public override ObjectType Type => ObjectType.PetalSlug;

    public bool CanBlock { get { return true; } }

    public override SpriteAnimation Sprite => this.sprite;

	#region Lifecycle

    /// <summary>
    /// Initializes a newly created enemy minion.
    /// </summary>
    public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
    {
        base.CreateVisuals(tilePosition, owningRoom);

        sprite = Services.AnimationManager.CreateAnimation("PetalSlug", this.transform);
        Set(Constants.PetalSlug, sprite.GameObject, isVisible: false);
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

        // Start the AI for the slug.
        moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
    }

    protected override void OnDespawn()
    {
        base.OnDespawn();

        moveCoroutine.Stop();
        moveCoroutine = null;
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
    }

    #endregion

    public override void Tick()
    {
        base.Tick();

		// Plays the sound only on the tick the Idle animation wraps back to frame 0, so there is
		// one sound per cycle rather than one per tick spent on frame 0.
		if (currentFrame != 0 && sprite.GetAnimation("Idle").CurrentFrame == 0) {
			//Play the walking sound
			Services.AudioManager.PlayOneShot(this._movementSounds, this.transform.position);
		}

		this.currentFrame = sprite.GetAnimation("Idle").CurrentFrame;
	}

    /// <summary>
    /// Controls the enemy AI.
    /// </summary>
    private IEnumerator Move()
    {
        // Walk for a period of time.
        float moveTime = 0.0f;
        // Walking lasts a random time between MinWalkTime and MaxWalkTime, counted down by
        // Constants.Elapsed each frame.
        moveDirection = FindNewWalkDirection(false);
        moveTime = UnityEngine.Random.Range(Constants.PetalSlug.MinWalkTime, Constants.PetalSlug.MaxWalkTime);

        // Play walk animation.
        sprite.Play("Idle");

        while (true)
        {
            while (moveTime > 0)
            {
                moveTime -= Constants.Elapsed;

                //Ignore the player while he is invincible
                CollisionTags oldTags = this.Character.Collider.CollidesWithTags;
                // While the player is invincible, the collider ignores the hurt box so the slug
                // walks through the player instead of treating them as a wall; the old mask is
                // restored right after the move.
                if (Services.Player.Character.IsInvincible) {
                    this.Character.Collider.CollidesWithTags &= ~CollisionTags.HurtBox;
                }

                // When Move returns false the slug could not move, so it picks a direction other
                // than the blocked one.
                if (!this.Character.Move(moveDirection, 0.0f))
                {
                    moveDirection = FindNewWalkDirection(true);
                }

                this.Character.Collider.CollidesWithTags = oldTags;

                yield return null;
            }

			//Set it to stop looping
			this.sprite.GetAnimation("Idle").Loop = false;

			//Then it will finish playing idle
            while (!sprite.IsDone)
            {
                yield return null;
            }

            // Transition to wind up.
            Services.AudioManager.PlayOneShot(this._chargingSounds, this.transform.position);
            // Idle is still non-looping here, so replaying it gives a single-cycle wind-up
            // alongside the charging sound.
            sprite.Play("Idle");
            while (!sprite.IsDone)
            {
                yield return null;
            }

            // Fire.
            sprite.Play("Fire");

            // Waits one frame after starting Fire before the thorns are spawned.
            yield return null;

            Fire();

            while (!sprite.IsDone)
            {
                yield return null;
            }

            // Reset state back to the beginning of the AI.
            moveDirection = FindNewWalkDirection(false);
            moveTime = UnityEngine.Random.Range(Constants.PetalSlug.MinWalkTime, Constants.PetalSlug.MaxWalkTime);
            sprite.Play("Idle");
            // Looping is turned back on for the next walking phase.
            this.sprite.GetAnimation("Idle").Loop = true;

            yield return null;
        }
    }

    private void Fire()
    {
        Services.AudioManager.PlayOneShot(this._shootingSounds, this.transform.position);
        const int NUM_THORNS = 8;
        for (int i = 0; i < NUM_THORNS; ++i)
        {
            Thorn thorn = Instantiate(_thornPrefab) as Thorn;

            // Fire thorns off in all directions.
            float thornAngle = 2.0f * Mathf.PI * i / NUM_THORNS;
            Vector2 thornDirection = new Vector2((float)Math.Cos(thornAngle), (float)Math.Sin(thornAngle));

            // Every thorn starts at the centre of the slug's collider.
            thorn.Fire(thornDirection, Character.Collider.Center);
        }
    }

    private Direction FindNewWalkDirection(bool wasBlocked)
    {
        // Starts from a random direction and tests the four in cyclic order; for example, a start
        // of 2 tests 2, 3, 0, 1. When wasBlocked is set, the current moveDirection is skipped. A
        // direction passes if the collider fits one frame's movement away, using JennyRichGreen's
        // move speed. If none passes, a random direction is returned, possibly a blocked one.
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

    public void Block()
    {
        // The spark and deflect sound are made only while blockTransform is null; which sound
        // plays depends on whether the player holds the stick.
        if (blockTransform == null)
        {
            blockTransform = Services.ParticleSystemManager.CreateParticleSystem("BlockSpark", transform);

            if (Services.Player.CurrentWeapon == Services.Player.Stick)
            {
                Services.AudioManager.PlayOneShot(this._stickDeflectSounds, this.transform.position);
            }
            else
            {
                Services.AudioManager.PlayOneShot(this._swordDeflectSounds, this.transform.position);
            }
        }
    }

	protected override void OnDeath() {
		base.OnDeath();
		moveCoroutine.Stop();
	}

	public override void Launch() {
		base.Launch();
	}

	protected override void OnBodyCollision(RectCollider self, RectCollider other) {
        base.OnBodyCollision(self, other);

        // Contact damage: when our Enemy-tagged collider touches the player's HurtBox, the player
        // is hurt and pushed away from the slug's centre.
        if ((self.CollisionTags & (CollisionTags.Enemy)) != 0)
        {
            //Player bumping into the enemy
            if ((other.CollisionTags & (CollisionTags.HurtBox)) != 0)
            {
                Vector2 direction = (other.Center - self.Center).normalized;
                Vector2 forceToApply = direction * Constants.PetalSlug.KnockBackForce;
                Services.Player.Character.TakeDamage(Constants.PetalSlug.Damage, forceToApply, DamageType.Bump);
            }
        }
    }

    #region Death Effects

    protected override IEnumerator FlyDieEffect() {

        // Holds the sprite on its current frame while the body flies off.
        this.sprite.PackedSprite.PauseAnim();

		yield return base.FlyDieEffect();

		base.PostDeathEffect();
    }

	protected override IEnumerator NormalDieEffect() {
        // Die plays while base.NormalDieEffect runs; only afterwards is the sprite set to the
        // DeadEnemies depth and PostDeathEffect called.
        this.sprite.Play("Die");

		yield return base.NormalDieEffect();

        Position2D.SetDepth(this.sprite.GameObject.transform, Constants.DepthOrder.DeadEnemies); //Put the dead eye thing above the grass

		base.PostDeathEffect();
	}

	#endregion

}
