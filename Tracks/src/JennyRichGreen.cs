using System;
using System.Collections;
using UnityEngine;
using Core;
using Constants = Core.Constants;
using Core.Utility;
using World;
using World.Interfaces;
using Random = UnityEngine.Random;
using Core.Collision;
using Coroutines;

/// <summary>
/// Controls the green jenny
/// </summary>
public class JennyRichGreen : Enemy {
    [SerializeField]
    private AudioSource[] _attackSounds;

    private ICoroutineID moveCoroutine;
    private Direction moveDirection;
    private Vector2 originalAnimatorLocalPosition;

    /// <summary>
    /// Gets the jenny animator
    /// </summary>
    public JennyAnimator Animator {
        get;
        private set;
    }

    /// <summary>
    /// True if the jenny is attacking
    /// </summary>
    public bool IsAttacking {
        get;
        private set;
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
        get { return ObjectType.JennyRichGreen; }
    }

    /// <summary>
    /// Creates the visual components. This is called when parenting occour
    /// </summary>
    /// <param name="tilePosition">Position in the room grid</param>
    /// <param name="owningRoom">The room that owns this object</param>
    public override void CreateVisuals(Point tilePosition, IRoom owningRoom) {
        base.CreateVisuals(tilePosition, owningRoom);
        Animator = new JennyAnimator();
        Animator.Create("JennyRichGreen", transform);
        Set(Constants.JennyRichGreen, Animator.GameObject, false);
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
    }

    private IEnumerator Move() {
        Animator.Play();
        Character.IsVisible = true;
        float moveTime = 0f;
        bool wasBlocked = false;

        while (true) {
            Animator.State = JennyAnimation.Walk;
            moveDirection = FindNewWalkDirection(wasBlocked);
            Animator.LookDirection = moveDirection;
            moveTime = GetNewMoveTime();
            wasBlocked = false;

            // Unlike the blue jenny, the collision tags are restored on both paths here.
            while (moveTime > 0f) {
                moveTime -= Constants.Elapsed;
                if (!CanMove) {
                    break;
                }
                CollisionTags oldTags = Character.Collider.CollidesWithTags;
                if (Services.Player.Character.IsInvincible) {
                    Character.Collider.CollidesWithTags &= ~CollisionTags.Player;
                }
                if (!Character.Move(moveDirection, 0f)) {
                    wasBlocked = true;
                    Character.Collider.CollidesWithTags = oldTags;
                    break;
                }
                Character.Collider.CollidesWithTags = oldTags;
                yield return null;
            }
            
            // Handle being knocked back or some other attack
            if (Character.IsKnocked) {
                while (Character.IsKnocked) {
                    yield return null;
                }
                continue;
            }

            // Check if we must do an attack
            if (IsAttacking) {
                yield return Attack();
            }

            // Tick
            yield return null;
        }
    }

    private IEnumerator Attack() {
        // Damage is dealt at the start of the attack, with knockback along the direction facing
        // the player.
        moveDirection = Position.GeneralDirectionFromVector(Services.Player.Character.Center - Character.Center);
        Animator.LookDirection = moveDirection;
        Animator.State = JennyAnimation.Attack;
        Vector2 knockBackDirection = Position.GetVectorFromDirection(moveDirection);
        Vector2 knockBackForce = knockBackDirection * Constants.JennyRichGreen.KnockBackForce;

        Services.AudioManager.PlayOneShot(_attackSounds, transform.position);
        Services.Player.Character.TakeDamage(Constants.JennyRichGreen.Damage, knockBackForce, DamageType.Misc);

        float attackLength = Animator.GetCurrentAnimationSettings().Length;
        // The attack state lasts one animation length before movement resumes.
        yield return Core.Utility.Coroutines.WaitForTime(attackLength);

        IsAttacking = false;
    }

    private float GetNewMoveTime() {
        return Random.Range(Constants.JennyRichGreen.MinWalkTime, Constants.JennyRichGreen.MaxWalkTime);
    }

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
            Vector2 move = Position.GetVectorFromDirection((Direction)next)*(Constants.JennyRichGreen.MoveSpeed*Constants.Elapsed);
            Vector2 newPosition = Position2D.Position + move;

            // Check if we can go to this position
            if (CollisionManager.CanColliderBeHere(Character.Collider, newPosition, false)) {
                // Found a suitable direction
                return (Direction) next;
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
        // Contact only starts an attack when the player can take damage and the jenny is free to
        // act.
        if (IsFrozen || (other.CollisionTags & CollisionTags.Player) == 0 || IsAttacking ||
            Character.IsKnocked || Services.Player.Character.IsInvincible) {
            return;
        }
        IsAttacking = true;
    }

    /// <summary>
    /// Called when the object has been freezed
    /// </summary>
    protected override void OnFreeze() {
        base.OnFreeze();
        Animator.State = JennyAnimation.Frozen;
        // Frozen mid-attack resumes where it paused on thaw.
        moveCoroutine.Pause();
    }

    /// <summary>
    /// Called when the object is thawed (stopped being freezed)
    /// </summary>
    protected override void OnThaw() {
        base.OnThaw();
        Animator.State = JennyAnimation.Walk;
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
        Animator.State = JennyAnimation.Die;
        yield return base.NormalDieEffect();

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
