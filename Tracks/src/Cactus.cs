/*
 * An enemy that sleeps until it touches the player, takes damage or thaws, then loops forever in
 * its Move coroutine. Each loop it hops toward the player for a random time with a limited turn
 * rate, then fires eight thorns in a ring. Update starts a Jump coroutine each time the Walk
 * animation enters frame 2. Jump sets jumpVelocity step by step, Move only moves the body while
 * jumpVelocity is above zero, and FixedUpdate turns the same value into sprite height and shadow
 * size. Freezing pauses both coroutines and drops the Enemy tag, thawing resumes them, and a burn
 * while frozen melts it.
 */
using System;
using System.Collections;
using Coroutines;
using Core;
using Core.Collision;
using Core.Utility;
using UnityEngine;

public class Cactus : Enemy
{
    [SerializeField]
    private Thorn _thornPrefab = null;

    [SerializeField]
    private AudioSource[] _shootingSounds = null;

    [SerializeField]
    private AudioSource[] _movementSounds = null;

    [SerializeField]
    private AudioSource _wakeupSound = null;

    /// <summary>
    /// Handle to the running Move coroutine; OnFreeze and OnThaw pause and resume it.
    /// </summary>
    private ICoroutineID moveCoroutine = null;
    /// <summary>
    /// Holds the most recently started Jump coroutine, replaced each time Update triggers a hop.
    /// </summary>
    private ICoroutineID jumpCoroutine = null;

    private SpriteAnimation sprite = null;

    /// <summary>
    /// Set by a player bump, by damage and by thawing; Move stays in its sleep loop until this is
    /// true.
    /// </summary>
    private bool wakeUp = false;

    /// <summary>
    /// Hop height as a fraction from 0 to 1, written by Update and Jump. Move only moves the body
    /// while it is above zero, and FixedUpdate derives the sprite lift and shadow scale from it.
    /// </summary>
    private float jumpVelocity = 0f;
    private float spriteStartY = 0f;
    private float spritePeakY = 0f;

    private Vector3 shadowStartScale = Vector3.one;
    private Vector3 shadowFloorScale = Vector3.zero;

    /// <summary>
    /// Gates Update and FixedUpdate. It is true from Initialize until Cleanup, OnDespawn or Stop.
    /// </summary>
    private bool isActive = false;

	/// <summary>
	/// Recorded by PlayAnimation so that OnThaw can restore it. The Frozen animation is played
	/// directly and never overwrites this.
	/// </summary>
	private string currentAnimation = null;

	/// <summary>
	/// Base position for freeze shaking. FixedUpdate refreshes it only while not frozen, so shake
	/// offsets are applied to the pre-freeze position instead of piling up.
	/// </summary>
	private Vector2 originalSpriteLocalPosition = default(Vector2);

	public override int UpdateOrder
    {
        get { return Core.Constants.UpdateOrder.Cactus; }
    }

    public override int StartOrder
    {
        get { return Core.Constants.StartupOrder.Cactus; }
    }

    #region Core.IRoomObject

    public override World.ObjectType Type
    {
        get { return World.ObjectType.Cactus; }
    }

    public bool CanBlock
    {
        get { return true; }
    }

    #endregion Core.IRoomObject

    public override void CreateVisuals(Core.Point tilePosition, World.Interfaces.IRoom owningRoom)
    {
        base.CreateVisuals(tilePosition, owningRoom);

        // Update, FixedUpdate and the coroutines all read sprite, so this must have run before
        // they do.
        sprite = Services.AnimationManager.CreateAnimation("Cactus", transform);
        Set(Constants.Cactus, sprite.GameObject);
        spriteStartY = sprite.Transform.localPosition.y;
        // The hop peaks 0.4 units above the resting height; a start y of 0 gives a peak of 0.4.
        spritePeakY = spriteStartY + 0.4f;
        shadowStartScale = Character.ShadowSprite.Transform.localScale;
        // At the top of a hop the shadow is half its resting size.
        shadowFloorScale = shadowStartScale * 0.5f;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Resetting here makes a reused cactus start asleep again.
        wakeUp = false;

        isActive = true;
    }

    public override void Cleanup()
    {
        base.Cleanup();

        sprite.Destroy();

        isActive = false;
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
        // Paired with the unsubscribe in OnDespawn so a despawned cactus no longer reacts to
        // burning.
        Character.BurnedCallback += OnBurned;
    }

    protected override void OnDespawn()
    {
        base.OnDespawn();

        moveCoroutine.Stop();
        moveCoroutine = null;

        isActive = false;

        jumpCoroutine.Stop();
        jumpCoroutine = null;

        Character.BurnedCallback -= OnBurned;
    }

    public override void Stop()
    {
        base.Stop();

        sprite.Visible = false;

        moveCoroutine.Stop();
        moveCoroutine = null;

        jumpCoroutine.Stop();
        jumpCoroutine = null;

        isActive = false;
    }

    public override void Tick()
    {
        base.Tick();
    }

	/// <summary>
	/// Use this rather than sprite.Play for animations that OnThaw should resume.
	/// </summary>
	private void PlayAnimation(string anim)
	{
		currentAnimation = anim;
		sprite.Play(anim);
	}

    private IEnumerator Move()
    {
        // Sleep.
        float moveTime = 0f;

        PlayAnimation("Sleep");

        while (!wakeUp)
        {
            yield return null;
        }

        // Wake up.
        PlayAnimation("Wakeup");
        Services.AudioManager.PlayOneShot(_wakeupSound, transform.position);

        while (!sprite.IsDone)
        {
            yield return null;
        }

        Vector2 moveDir = Vector2.zero;

        while (true)
        {
            // moveTimeMax keeps the starting value so that moveFraction can be computed as the
            // timer runs down.
            float moveTimeMax = moveTime = UnityEngine.Random.Range(Constants.Cactus.MinWalkTime, Constants.Cactus.MaxWalkTime);
            // Each walk starts aimed straight at the player; later frames only turn toward the
            // player gradually.
            moveDir = (Services.Player.Character.FeetPosition - Character.FeetPosition).normalized;

            // Walk.
            PlayAnimation("Walk");
            // Looping keeps the hop cycle repeating while the timer runs. It is switched off after
            // the walk so the current cycle can finish.
            sprite.GetAnimation("Walk").Loop = true;

            while (moveTime > 0f)
            {
                // Stop movement if knocked.
                while (Character.IsKnocked)
                {
                    yield return null;
                }

                moveTime -= Constants.Elapsed;
                // Runs from just under 1 down to 0 over one walk.
                float moveFraction = moveTime / moveTimeMax;

                // Compute new move dir.
                Vector2 wantDir = (Services.Player.Character.FeetPosition - Character.FeetPosition).normalized;

                float curAngle = Mathf.Atan2(moveDir.y, moveDir.x);
                // Signed angle from moveDir to wantDir via atan2(cross, dot); only its sign is
                // used. For moveDir (1,0) and wantDir (0,1) it is +π/2, so the heading turns
                // counterclockwise.
                float difAngle = Mathf.Atan2(moveDir.x * wantDir.y - moveDir.y * wantDir.x, moveDir.x * wantDir.x + moveDir.y * wantDir.y);

                // The turn step is a fixed TurnSpeed × fixedDeltaTime scaled by (1 −
                // moveFraction). Turning is nearly zero when the walk starts and strongest as the
                // timer ends.
                curAngle += (difAngle > 0f ? Constants.Cactus.TurnSpeed : -Constants.Cactus.TurnSpeed) * UnityEngine.Time.fixedDeltaTime * (1f - moveFraction);
                moveDir = new Vector2(Mathf.Cos(curAngle), Mathf.Sin(curAngle));

                // Move via jump.
                if (jumpVelocity > 0f)
                {
                    // While the player is invincible, the Player bit is cleared from the collision
                    // mask just for this move and restored right after.
                    CollisionTags oldTags = Character.Collider.CollidesWithTags;
                    if (Services.Player.Character.IsInvincible)
                    {
                        Character.Collider.CollidesWithTags &= ~CollisionTags.Player;
                    }
                    // Speed is blended by moveFraction between MoveSpeed and (MoveSpeed + 2.25) ×
                    // 2.2; with MoveSpeed 1 the other end is 7.15.
                    Character.Move(moveDir, Misc.SmoothStep(Constants.Cactus.MoveSpeed, (Constants.Cactus.MoveSpeed + 2.25f) * 2.2f, moveFraction));
                    Character.Collider.CollidesWithTags = oldTags;
                }

                yield return null;
            }

            sprite.GetAnimation("Walk").Loop = false;

            // Waits for the non-looping Walk cycle to end so firing starts from a finished hop.
            while (!sprite.IsDone)
            {
                yield return null;
            }

            // Fire.
            PlayAnimation("Fire");
            yield return null;
            // Fire runs one frame after the Fire animation is started.
            Fire();

            while (!sprite.IsDone)
            {
                yield return null;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Walk frame seen on the previous Update, used to detect the moment frame 2 is entered.
    /// </summary>
    private int prevFrame = -1;

    private void Update()
    {
        if (!isActive)
        {
            return;
        }

        // The frame is read from the Walk animation itself. Requiring prevFrame to differ starts
        // only one hop per pass through frame 2, not one per Update spent on it.
        int curFrame = sprite.GetAnimation("Walk").CurrentFrame;

        // Jump on frame.
        if (curFrame == 2 && prevFrame != curFrame)
        {
            // Setting a nonzero value here lets Move act at once, before the Jump coroutine takes
            // over the value.
            jumpVelocity = 1f;

            jumpCoroutine = Services.CoroutineManager.StartCoroutine(Jump());

            Services.AudioManager.PlayOneShot(_movementSounds, transform.position);
        }

        prevFrame = curFrame;
    }

    /// <summary>
    /// Fixed ten-step height curve, one value per yield: 0.4, 0.7, 0.9, 1, 0.9, 0.8, 0.6, 0.4, 0.1,
    /// 0. It rises in four steps and falls in six, and the final 0 ends both movement and lift.
    /// </summary>
    private IEnumerator Jump()
    {
        jumpVelocity = 0.4f;
        yield return null;
        jumpVelocity = 0.7f;
        yield return null;
        jumpVelocity = 0.9f;
        yield return null;
        jumpVelocity = 1f;
        yield return null;
        jumpVelocity = 0.9f;
        yield return null;
        jumpVelocity = 0.8f;
        yield return null;
        jumpVelocity = 0.6f;
        yield return null;
        jumpVelocity = 0.4f;
        yield return null;
        jumpVelocity = 0.1f;
        yield return null;
        jumpVelocity = 0f;
    }

    private void FixedUpdate()
    {
        if (!isActive)
        {
            return;
        }

		if (!IsFrozen)
		{
			originalSpriteLocalPosition = sprite.GameObject.transform.localPosition;
		}

        Vector3 spriteLocalPos = sprite.Transform.localPosition;

        // Move on Y to simulate jump.
        if (jumpVelocity == 0f)
        {
            spriteLocalPos.y = spriteStartY;
            Character.ShadowSprite.Transform.localScale = shadowStartScale;
        }
        else
        {
            spriteLocalPos.y = Misc.LinearStep(spriteStartY, spritePeakY, jumpVelocity);
            // The sprite follows jumpVelocity and the shadow follows 1 − jumpVelocity, so height
            // and shadow size change in opposite directions.
            Character.ShadowSprite.Transform.localScale = Misc.LinearStep(shadowFloorScale, shadowStartScale, 1f - jumpVelocity);
        }

        sprite.Transform.localPosition = spriteLocalPos;
    }

    private void Fire()
    {
        Services.AudioManager.PlayOneShot(_shootingSounds, transform.position);

        // Eight directions 45° apart. For example, i = 0 gives angle 0, pointing right, and i = 2
        // gives π/2, pointing up.
        for (int i = 0; i < 8; ++i)
        {
            Thorn thorn = Instantiate(_thornPrefab) as Thorn;
            float angle = 2 * (float)Math.PI * i / 8;

            Vector2 dir = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            thorn.Fire(dir, Character.Collider.Center);
        }
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        // Only the Move coroutine is stopped here.
        moveCoroutine.Stop();
    }

    public override void Launch()
    {
        base.Launch();
    }

    protected override void OnBodyCollision(RectCollider self, RectCollider other)
    {
        base.OnBodyCollision(self, other);

        // OnFreeze clears this collider's Enemy bit, so touching a frozen cactus neither hurts the
        // player nor wakes it.
        if ((self.CollisionTags & CollisionTags.Enemy) != 0 && (other.CollisionTags & CollisionTags.Player) != 0)
        {
            // Knockback points from the cactus centre toward the player.
            var force = (other.Center - self.Center).normalized * Constants.Cactus.KnockBackForce;
            Services.Player.Character.TakeDamage(Constants.Cactus.Damage, force, DamageType.Bump);
            wakeUp = true;
        }
    }

    protected override void OnTakeDamage(int damage, Vector2 knockForce, DamageType damageType)
    {
        base.OnTakeDamage(damage, knockForce, damageType);
        wakeUp = true;
    }

	protected override void OnFreeze()
	{
		base.OnFreeze();
		// Snapshot taken before shaking starts so OnFreezeShake has a resting position.
		originalSpriteLocalPosition = sprite.GameObject.transform.localPosition;
		if (moveCoroutine != null)
		{
			moveCoroutine.Pause();
		}
		if (jumpCoroutine != null)
		{
			jumpCoroutine.Pause();
		}
		// Played directly so that currentAnimation keeps the pre-freeze name.
		sprite.Play("Frozen");
		Character.Collider.CollisionTags &= ~CollisionTags.Enemy;
	}

	protected override void OnFreezeShake(Vector2 vector)
	{
		base.OnFreezeShake(vector);
		// Each shake offset is measured from the snapshot, so consecutive shakes do not drift.
		sprite.GameObject.transform.localPosition = originalSpriteLocalPosition + vector;
	}

	protected override void OnThaw()
	{
		base.OnThaw();
		if (moveCoroutine != null)
		{
			moveCoroutine.Resume();
		}
		if (jumpCoroutine != null)
		{
			jumpCoroutine.Resume();
		}
		// Falls back to Sleep when no animation was recorded, which only happens if Move has not
		// yet played one.
		if (currentAnimation != null)
		{
			sprite.Play(currentAnimation);
		}
		else
		{
			sprite.Play("Sleep");
		}
		Character.Collider.CollisionTags |= CollisionTags.Enemy;

		// Thawing always wakes the cactus, even if it was frozen while asleep.
		wakeUp = true;
	}

    protected override IEnumerator FlyDieEffect()
    {
        // Holds the current frame, so the sprite flies off in its last pose.
        sprite.PackedSprite.PauseAnim();
        return base.FlyDieEffect();
    }

    protected override IEnumerator NormalDieEffect()
    {
        sprite.Play("Explode");
        yield return base.NormalDieEffect();
    }

    protected override IEnumerator MeltDieEffect()
    {
        sprite.Visible = false;
        yield return base.MeltDieEffect();
        // Runs only after the base melt effect has finished.
        PostDeathEffect();
    }

	/// <summary>
	/// Returns true only when the cactus was frozen and has been melted; otherwise the burn is left
	/// unhandled.
	/// </summary>
	private bool OnBurned()
	{
		if (IsFrozen)
		{
			Melt();
			return true;
		}
		return false;

	}
}
