/*
 * Defines an enemy that moves in steps along a direction and turns when blocked, pushing or
 * activating what it runs into. OnSpawn registers its attack and reserver colliders and starts the
 * Move coroutine, and OnDespawn undoes each of those steps. Freezing pauses movement and sound and
 * widens the attack collider, thawing reverses it, and a burn while frozen melts the turnip.
 * Contact through the attack collider hurts the player, and bomb blasts knock the turnip back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Utility = Core.Utility;
using Core.Collision;
using Core.ConstantTypes;
using World;
using World.Interfaces;
using Coroutines;

public class Turnip : Enemy
{
	/// <summary>
	/// Mask of collision tags whose colliders are asked to Push when they block the turnip.
	/// </summary>
	private const CollisionTags _pushes = (CollisionTags)17563744;
    /// <summary>
    /// Margin added on each side of the attack collider while frozen.
    /// </summary>
    private const float extension = 0.3f;

	[SerializeField]
	private RectCollider _attackCollider;
	[SerializeField]
	private RectCollider _reserver;
	[SerializeField]
	private AudioSource[] _hitWallSound;
	[SerializeField]
	private AudioSource[] _spinningSound;

    /// <summary>
    /// Handle of the running Move coroutine; it is null after Stop or OnDespawn.
    /// </summary>
    private Coroutines.ICoroutineID moveCoroutine;

    private Direction direction;
	private bool teleported;
    /// <summary>
    /// Sprite offset captured in Initialize so OnFreezeShake shakes around it instead of drifting.
    /// </summary>
    private Vector2 originalSpriteLocalPosition;

    private SpriteAnimation sprite;
    private AudioSource loopSound;

	public override ObjectType Type
	{
		get{ return ObjectType.Turnip; }
	}

	public override int UpdateOrder
	{
		get{ return Constants.UpdateOrder.Turnip; }
	}

	public override int StartOrder
	{
		get{ return Constants.StartupOrder.Turnip; }
	}

	public Vector2 Position
	{
		get{ return Position2D.Position; }
		set{ Position2D.Position = value; }
	}

	public override void CreateVisuals(Core.Point tilePosition, IRoom owningRoom)
	{
		base.CreateVisuals(tilePosition, owningRoom);
       
        sprite = Services.AnimationManager.CreateAnimation("Turnip", transform);
        Set(Constants.Turnip, sprite.GameObject);
	}

    public override void Initialize()
    {
        base.Initialize();
        originalSpriteLocalPosition = sprite.GameObject.transform.localPosition;
    }

	public override void Cleanup()
    {
        base.Cleanup();

        sprite.Destroy();
        Destroy(loopSound);
    }

	protected override void OnSpawn()
	{
		base.OnSpawn();

		_attackCollider.Register();
		_attackCollider.CollisionCallback += OnCollisionAttack;
		_attackCollider.Tag = Character;
		_reserver.Register();
		_reserver.Tag = Character;

        // The coroutine runs through the CoroutineManager, so its handle is kept to pause, resume
        // and stop it.
        moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
        Character.BurnedCallback += OnBurned;
	}

	protected override void OnDespawn()
	{
		base.OnDespawn();

		_attackCollider.Tag = null;
		_attackCollider.CollisionCallback -= OnCollisionAttack;
		_attackCollider.Unregister();
		_reserver.Tag = null;
		_reserver.Unregister();

        moveCoroutine.Stop();
        moveCoroutine = null;

        Character.BurnedCallback -= OnBurned;

        if (loopSound != null)
        {
            loopSound.Stop();
            Destroy(loopSound);
        }
    }

    public override void Stop()
    {
        base.Stop();
        sprite.Visible = false;
        moveCoroutine.Stop();
        moveCoroutine = null;
    }

    public override void Tick()
    {
        base.Tick();

        Services.CutsceneManager.Trigger(Core.Constants.Cutscene.CarrotDanger, Character.Collider.Center);
    }

    IEnumerator Move()
    {
        sprite.Play("Spin");
        direction = Direction.Right;

        var collisions = new List<RectCollider>(5);
        var newPosition = Position;
        Vector2 step = Vector2.zero;
        int numSteps = 0;

        teleported = false;

        // The spinning loop is parented to the turnip so it follows it; OnFreeze and OnThaw pause
        // and replay it.
        loopSound = Services.AudioManager.Play(_spinningSound, transform.position, AudioManager.AudioLayer.World);
        loopSound.transform.parent = transform;
        loopSound.transform.localPosition = Vector3.zero;

        while (true)
        {
            // While frozen the loop idles one frame at a time without advancing.
            if (IsFrozen)
            {
                yield return null;
                continue;
            }

            // After a teleport the pending target is discarded, so the next move starts from the
            // new Position instead of the snap pulling the turnip back toward the old target.
            if (teleported)
            {
                newPosition = Position;
                numSteps = 0;
                teleported = false;
            }

            // numSteps 0 means the last move finished: the turnip snaps exactly onto the target,
            // which removes rounding drift from the summed steps, and then picks the next
            // direction.
            if (numSteps == 0)
            {
                Position = newPosition;
                _reserver.Position = newPosition;

                int loopCounter = 0;
                collisions.Clear();
                bool didTurn = false;
                bool blocked = false;
                // Each failed probe fills collisions with the blockers; every pushable blocker is
                // pushed in the current direction and every crystal is activated, then the
                // direction turns by decrementing, wrapping from below zero to Down.
                while (!CollisionManager.CanColliderBeHere(Character.Collider, Position + Utility.Position.GetVectorFromDirection(direction), false, collisions))
                {
                    didTurn = true;
                    foreach (var collider in collisions)
                    {
                        if ((collider.CollisionTags & _pushes) != 0)
                        {
                            var pushable = collider.Tag as Pushable;
                            if (pushable != null)
                            {
                                pushable.Push(direction);
                            }
                        }
                        if ((collider.CollisionTags & CollisionTags.Crystal) != 0)
                        {
                            var button = collider.Tag as Crystal;
                            if (button != null)
                            {
                                button.Activate(null);
                            }
                        }
                    }
                    if (--direction < 0)
                    {
                        direction = Direction.Down;
                    }
                    // After four turns every direction has been tried; the turnip waits a frame
                    // and retries from this spot on the next pass.
                    if (++loopCounter == 4)
                    {
                        blocked = true;
                        break;
                    }
                }

                if (blocked)
                {
                    yield return null;
                    continue;
                }

                // The wall-hit sound plays once per blocked move, not once per turn.
                if (didTurn)
                {
                    Services.AudioManager.PlayOneShot(_hitWallSound, transform.position, AudioManager.AudioLayer.World);
                }

                newPosition = Position + Utility.Position.GetVectorFromDirection(direction);
                // numSteps assumes a move of length 1: with MoveSpeed 3 and Elapsed 1/60, step has
                // length 0.05 and numSteps is round(1/0.05) = 20 frames.
                step = (newPosition - Position).normalized * Data.MoveSpeed * Constants.Elapsed;
                numSteps = Mathf.RoundToInt(1f / step.magnitude);

                // The reserver sits on the target throughout the move while Position advances
                // toward it.
                _reserver.Position = newPosition;
            }
            else
            {
                --numSteps;
                Position += step;
                _reserver.Position = newPosition;

                if (loopSound != null)
                {
                    loopSound.transform.position = AudioManager.ToAudioPosition(loopSound.transform.position);
                }
            }

            yield return null;
        }
    }

    public override void LateTick()
    {
        base.LateTick();
    }
    
	public override void OnTeleport()
	{
		base.OnTeleport();

		// Only flags the teleport; Move consumes the flag on its next unfrozen frame.
		teleported = true;
	}

	protected override void OnFreeze()
	{
		base.OnFreeze();

        // Pausing the coroutine as well as the sound halts movement until OnThaw resumes both.
        loopSound.Pause();
        moveCoroutine.Pause();
        // Clearing EnemyAttacks turns off player damage in OnCollisionAttack while frozen.
        _attackCollider.CollisionTags &= ~CollisionTags.EnemyAttacks;
		// Shifting by extension and growing by twice it widens the box by extension on every side;
		// OnThaw applies the exact inverse, so the two must stay paired.
		_attackCollider.Position -= new Vector2(extension, extension);
		_attackCollider.Width += 2 * extension;
		_attackCollider.Height += 2 * extension;
		sprite.Play("Frozen");
    }

	protected override void OnThaw()
	{
		base.OnThaw();

        loopSound.Play();
        // Resume is skipped once Stop or OnDespawn has cleared the handle.
        if (moveCoroutine != null)
        {
            moveCoroutine.Resume();
        }
		_attackCollider.CollisionTags |= CollisionTags.EnemyAttacks;
		_attackCollider.Position += new Vector2(extension, extension);
		_attackCollider.Width -= 2 * extension;
		_attackCollider.Height -= 2 * extension;
		sprite.Play("Spin");
        loopSound.Play();
    }

    protected override void OnFreezeShake(Vector2 vector)
    {
        base.OnFreezeShake(vector);
        // Offsets from the saved position, so repeated shakes don't accumulate.
        sprite.GameObject.transform.localPosition = originalSpriteLocalPosition + vector;
    }

	private void OnCollisionAttack(RectCollider self, RectCollider other)
	{
		// Contact only hurts the player while EnemyAttacks is set, meaning not frozen.
		if ((self.CollisionTags & CollisionTags.EnemyAttacks) != 0 && (other.CollisionTags & CollisionTags.Player) != 0)
		{
			// Knockback points from the turnip toward the player, scaled by KnockBackForce.
			var knockBackDir = (other.Center - self.Center).normalized * Constants.Turnip.KnockBackForce;
			Services.Player.Character.TakeDamage(Constants.Turnip.Damage, knockBackDir, DamageType.Bump);
		}
        // Bomb blasts knock the turnip away from the blast, as on its body.
        if ((other.CollisionTags & CollisionTags.Bomb) != 0 && other.transform.parent.GetComponent<Bomb>() != null )
        {
            var direction = Utility.Position.GeneralDirectionFromVector(self.Center - other.Center);
            Character.TakeDamage(Constants.Bomb.EnemyDamage, Utility.Position.GetVectorFromDirection(direction) * Constants.Bomb.EnemyExplosionKnockBackForce, DamageType.Explosion);
        }
	}

	protected override void OnBodyCollision(RectCollider self, RectCollider other)
	{
        if ((other.CollisionTags & CollisionTags.Bomb) != 0)
        {
            // Only bomb-tagged colliders whose parent carries a Bomb component deal damage; other
            // bomb-tagged contacts are ignored.
            if (other.transform.parent.GetComponent<Bomb>() != null)
            {
                var direction = Utility.Position.GeneralDirectionFromVector(self.Center - other.Center);
                Character.TakeDamage(Constants.Bomb.EnemyDamage, Utility.Position.GetVectorFromDirection(direction) * Constants.Bomb.EnemyExplosionKnockBackForce, DamageType.Explosion);
            }
        }
        else if ((other.CollisionTags & CollisionTags.IceBullet) != 0)
        {
            Freeze();
        }
    }

	protected override void OnDeath()
    {
        base.OnDeath();

        moveCoroutine.Stop();
    }

	protected override IEnumerator NormalDieEffect()
    {
        Character.ShadowSprite.Visible = false;
        sprite.Play("Death");
        sprite.GameObject.transform.localPosition += new Vector3(0, 0, 1);

        yield return base.NormalDieEffect();

        Position2D.SetDepth(sprite.GameObject.transform, Core.Constants.DepthOrder.DeadEnemies);
    }

	protected override IEnumerator FlyDieEffect()
	{
        // The sprite holds its current frame during the flying death, while melting hides it
        // instead.
        sprite.Paused = true;
        return base.FlyDieEffect();
	}

	protected override IEnumerator MeltDieEffect()
	{
        sprite.Visible = false;
        return base.MeltDieEffect();
	}

    /// <summary>
    /// Returns whether the burn was handled: true after melting a frozen turnip, false otherwise.
    /// </summary>
    private bool OnBurned()
    {
        if (IsFrozen)
        {
            Melt();
            return true;
        }
        else
        {
            return false;
        }
    }
}
