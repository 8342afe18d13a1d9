/*
 * Drives a wandering enemy that walks in random straight runs and throws an axe when the player is
 * close and roughly lined up on one axis. Spawning starts the Move coroutine, which picks a
 * direction and run length, steps the character once per frame and hands off to Attack when the
 * range checks pass. Freeze and thaw pause and resume that coroutine; a flag set on freeze tells
 * an attack in progress to end early. Despawn, Stop and death stop the coroutine, and the death
 * effects hide or animate the sprite.
 */
using System;
using System.Collections;
using Core;
using Utility = Core.Utility;
using Core.Collision;
using Core.ConstantTypes;
using Coroutines;
using UnityEngine;

public class JennyRichYellow : Enemy
{
    /// <summary>
    /// Time advances by this fixed step for each yielded frame, so every duration here is counted
    /// in frames at 60 per second rather than measured.
    /// </summary>
    private const float FrameTime = 1f / 60f;

    [SerializeField]
    private Axe _axePrefab;

    [SerializeField]
    private AudioSource[] _throwSounds;

    /// <summary>
    /// Handle to the running Move coroutine; it is null after despawn or Stop, which is why OnThaw
    /// checks it.
    /// </summary>
    private ICoroutineID moveCoroutine;

    /// <summary>
    /// Shared by Move, Attack and FindNewWalkDirection: Attack turns it toward the player, and a
    /// blocked walk uses it to avoid retrying the same way.
    /// </summary>
    private Direction moveDirection;

    private Vector2 originalAnimatorLocalPosition;

    /// <summary>
    /// Counts down by FrameTime only while walking; an attack can start only once it has dropped
    /// below zero, so the first check after spawn passes after one frame.
    /// </summary>
    private float attackCooldown;

    /// <summary>
    /// Set by OnFreeze and read by Attack's loop.
    /// </summary>
    private bool wasFrozen;

    public JennyAnimator Animator { get; private set; }

    private bool CanMove
    {
        get
        {
            return !this.Character.IsKnocked && !IsAttacking;
        }
    }

    public bool IsAttacking { get; private set; }

    public override int UpdateOrder
    {
        get
        {
            return Constants.UpdateOrder.Jenny;
        }
    }

    public override int StartOrder
    {
        get
        {
            return Constants.StartupOrder.Jenny;
        }
    }
    public override World.ObjectType Type
    {
        get
        {
            return World.ObjectType.JennyRichYellow;
        }
    }

    public override void CreateVisuals(Point tilePosition, World.Interfaces.IRoom owningRoom)
    {
        base.CreateVisuals(tilePosition, owningRoom);
        // Initialize reads this animator's transform, so CreateVisuals must run before Initialize.
        this.Animator = new JennyAnimator();
        Animator.Create("JennyRichYellow", this.transform);
        Set(Constants.JennyRichYellow, this.Animator.GameObject);
    }

    public override void Initialize()
    {
        base.Initialize();
        // Saved so freeze shakes can offset from it and thawing can put the sprite back exactly.
        this.originalAnimatorLocalPosition = this.Animator.GameObject.transform.localPosition;
    }

    public override void Cleanup()
    {
        base.Cleanup();
        this.Animator.Destroy();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        this.moveCoroutine = Services.CoroutineManager.StartCoroutine(this.Move(), null);
        IsAttacking = false;
    }

    protected override void OnDespawn()
    {
        base.OnDespawn();
        this.moveCoroutine.Stop();
        this.moveCoroutine = null;
    }

    public override void Stop()
    {
        base.Stop();
        this.Animator.IsVisible = false;
        this.moveCoroutine.Stop();
        this.moveCoroutine = null;
    }

    public override void Tick()
    {
        base.Tick();
        Services.CutsceneManager.Trigger(5, this.Character.Collider.Center, string.Empty, 0.25f);
    }

    private IEnumerator Move()
    {
        this.Animator.Play();
        this.Character.IsVisible = true;
        float moveTime = 0.0f;
        bool wasBlocked = false;

        while (true)
        {
            this.Animator.State = JennyAnimation.Walk;
            // On the first pass nothing is blocked, so any open direction may be picked.
            this.moveDirection = this.FindNewWalkDirection(wasBlocked);
            this.Animator.LookDirection = this.moveDirection;
            moveTime = this.GetNewMoveTime();
            wasBlocked = false;

            while (moveTime > 0.0f)
            {
                // Time is spent before the CanMove check, so a frame that breaks out still counts
                // against the run.
                moveTime -= FrameTime;

                if (!this.CanMove)
                {
                    break;
                }

                // While the player is invincible the Player tag is dropped for this one step, so
                // the enemy walks through the player instead of being blocked; the tags are
                // restored right after.
                CollisionTags oldTags = this.Character.Collider.CollidesWithTags;
                if (Services.Player.Character.IsInvincible)
                {
                    this.Character.Collider.CollidesWithTags = oldTags & ~CollisionTags.Player;
                }

                bool moved = this.Character.Move(this.moveDirection);
                this.Character.Collider.CollidesWithTags = oldTags;

                if (!moved)
                {
                    wasBlocked = true;
                    break;
                }

                if (this.attackCooldown < 0.0f)
                {
                    // Squared distances are compared to avoid a square root; the second test
                    // requires the player to be nearly level on x or y, i.e. roughly in a straight
                    // horizontal or vertical line.
                    if ((Services.Player.Position - this.Position2D.Position).sqrMagnitude < Constants.JennyRichYellow.AttackRange * Constants.JennyRichYellow.AttackRange)
                    {
                        if (Mathf.Abs(Services.Player.Position.x - this.Position2D.Position.x) < Constants.JennyRichYellow.DirectionAttackRange
                            || Mathf.Abs(Services.Player.Position.y - this.Position2D.Position.y) < Constants.JennyRichYellow.DirectionAttackRange)
                        {
                            this.IsAttacking = true;
                        }
                    }

                    if (this.IsAttacking)
                    {
                        // Attack resets IsAttacking and the cooldown when it finishes.
                        yield return this.Attack();
                    }
                }
                else
                {
                    this.attackCooldown -= FrameTime;
                }

                yield return null;
            }

            // After a knockback, waits until it ends before choosing a new direction.
            if (this.Character.IsKnocked)
            {
                while (this.Character.IsKnocked)
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    private IEnumerator Attack()
    {
        // A freeze before this attack was already waited out; only one during it cuts it short.
        this.wasFrozen = false;
        Services.AudioManager.PlayOneShot(this._throwSounds, this.transform.position, AudioManager.AudioLayer.World);
        // Faces the player along the dominant axis so the axe flies toward them.
        this.moveDirection = Utility.Position.GeneralDirectionFromVector(Services.Player.Character.Center - this.Character.Center);
        this.Animator.LookDirection = this.moveDirection;
        this.Animator.State = JennyAnimation.Attack;
        float animationLength = this.Animator.GetCurrentAnimationSettings().Length;
        float counter = 0.0f;
        bool thrown = false;

        // The counter is bumped before the test; with a 0.5 s animation the loop runs about 30
        // frames.
        while ((counter += FrameTime) < animationLength)
        {
            if (this.wasFrozen)
            {
                this.wasFrozen = false;
                break;
            }

            // Release happens once, on the first frame past three quarters of the animation: for
            // 0.5 s that is counter above 0.375, the 23rd frame.
            if (!thrown && counter > 0.75f * animationLength)
            {
                Axe axe = Instantiate(this._axePrefab) as Axe;
                // Each facing spawns the axe from a different point on the collider; only the four
                // cardinal directions are handled, anything else throws.
                switch (this.Animator.LookDirection)
                {
                    case Direction.Right:
                        axe.Fire(this.Animator.LookDirection, this.Character.Collider.BottomRight);
                        break;
                    case Direction.Up:
                        axe.Fire(this.Animator.LookDirection, this.Character.Collider.CenterBottom);
                        break;
                    case Direction.Left:
                        axe.Fire(this.Animator.LookDirection, this.Character.Collider.BottomLeft);
                        break;
                    case Direction.Down:
                        axe.Fire(this.Animator.LookDirection, this.Character.Collider.Center);
                        break;
                    default:
                        throw new System.Exception("Trying to throw an axe in no direction.");
                }

                thrown = true;
            }

            yield return null;
        }

        // Reached both on normal completion and when a freeze breaks the loop, so a cut-short
        // attack still starts the cooldown.
        this.attackCooldown = Constants.JennyRichYellow.AttackCooldown;
        this.IsAttacking = false;
        this.Animator.State = JennyAnimation.Walk;
    }

    private float GetNewMoveTime()
    {
        return UnityEngine.Random.Range(Constants.JennyRichYellow.MinWalkTime, Constants.JennyRichYellow.MaxWalkTime);
    }

    private Direction FindNewWalkDirection(bool wasBlocked)
    {
        // Starting at a random index and wrapping with modulo tries every direction once in random
        // rotation, e.g. start 2 checks 2, 3, 0, 1.
        int startDirection = UnityEngine.Random.Range(0, 4);

        for (int i = 0; i < 4; ++i)
        {
            int direction = (startDirection + i) % 4;
            
            // After a blocked run the current direction is skipped so the enemy turns away.
            if (wasBlocked && direction == (int)this.moveDirection)
            {
                continue;
            }
            
            // Tests whether the collider fits one frame's step ahead, not the whole run.
            Vector2 directionVector = Utility.Position.GetVectorFromDirection((Direction)direction) * (Constants.JennyRichYellow.MoveSpeed * FrameTime);
            Vector2 targetPosition = this.Position2D.Position + directionVector;

            if (CollisionManager.CanColliderBeHere(this.Character.Collider, targetPosition))
            {
                return (Direction)direction;
            }
        }

        // If no direction fits, keeps the current one.
        return this.moveDirection;
    }

    private Direction GetPlayerDirection()
    {
        Vector2 delta = Services.Player.Character.Center - this.Character.Center;

        if (Math.Abs(delta.x) > Math.Abs(delta.y))
        {
            if (delta.x > 0)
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
            if (delta.y > 0)
            {
                return Direction.Up;
            }
            else
            {
                return Direction.Down;
            }
        }
    }

    protected override void OnBodyCollision(RectCollider self, RectCollider other)
    {
        base.OnBodyCollision(self, other);

        // Bump damage is only dealt when the other collider carries the Player tag and the enemy
        // is neither frozen, attacking nor knocked back; the force pushes the player away from the
        // enemy's center.
        if(!this.IsFrozen && ((other.CollisionTags & CollisionTags.Player) != 0) && !this.IsAttacking && !this.Character.IsKnocked)
        {
            Vector2 force = (other.Center - self.Center).normalized * Constants.Titan.KnockBackForce;
            Services.Player.Character.TakeDamage(Constants.JennyRichYellow.Damage, force, DamageType.Bump);
        }
    }

    protected override void OnFreeze()
    {
        base.OnFreeze();
        this.Animator.State = JennyAnimation.Frozen;
        this.moveCoroutine.Pause();
        // Lets an attack paused by this freeze end as soon as it resumes.
        this.wasFrozen = true;
    }

    protected override void OnThaw()
    {
        base.OnThaw();
        this.Animator.State = JennyAnimation.Walk;
        // Undoes any offset left by OnFreezeShake.
        this.Animator.GameObject.transform.localPosition = this.originalAnimatorLocalPosition;

        if(this.moveCoroutine != null)
        {
            this.moveCoroutine.Resume();
        }
    }

    protected override void OnFreezeShake(Vector2 vector)
    {
        base.OnFreezeShake(vector);
        // Offsets from the saved position, not the current one, so shakes do not accumulate.
        this.Animator.GameObject.transform.localPosition = this.originalAnimatorLocalPosition + vector;
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        this.moveCoroutine.Stop();
        // Both the active profile's and the global kill counts go up on each death.
        Services.ProfileManager.ActiveProfile.JennysKilled++;
        GlobalProfile.Instance.JennysKilled++;
    }

    protected override IEnumerator FlyDieEffect()
    {
        this.Animator.Pause();
        return base.FlyDieEffect();
    }

    protected override IEnumerator NormalDieEffect()
    {
        this.Animator.State = JennyAnimation.Die;
        yield return base.NormalDieEffect();
        // Waits until the die animation finishes after the base effect, then hides the sprite by
        // making it fully transparent.
        while(!this.Animator.IsDone)
        {
            yield return null;
        }

        this.Animator.Color = Color.clear;
    }

    protected override IEnumerator MeltDieEffect()
    {
        // The sprite is hidden before the base melt effect runs.
        this.Animator.IsVisible = false;
        return base.MeltDieEffect();
    }
}
