/*
 * A teleport pad that lies flat where it is placed, inflates into a pushable, freezable block once
 * the player steps off it, and is used up when something teleports onto it. Awake registers it
 * with the update manager and the active room, Initialize builds its animations and calls Spawn to
 * hook collider and pushable callbacks, and Despawn unhooks them. CollisionCallback records player
 * overlap and nearby enemies, Tick empties the enemy list, and LateTick inflates a flat pad when
 * no player overlap was seen, launching the enemies recorded on it. Teleport and Resolve run an
 * explode-and-fade coroutine that ends in Remove, melting despawns the pad where it stands, and
 * leaving the room removes it.
 */
using Coroutines;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Collision;
using Core.Utility;
using World.Interfaces;

/// <summary>
/// Position2D is required because Awake fetches it with GetComponent and every position and depth
/// call goes through it.
/// </summary>
[RequireComponent(typeof(Position2D))]
public class TeleportTarget : MonoBehaviour, Core.IUpdatable, IRoomObjectTransitions
{
    /// <summary>
    /// Flat and Inflated are the live states; Resolve passes through Resolving, which Despawn at
    /// once overwrites with Despawned, and the coroutine finishes on Resolved.
    /// </summary>
    private enum State
    {
        Flat,
        Inflated,
        Resolving,
        Resolved,
        Despawned,
        Removed,
    }

    /// <summary>
    /// Enemies seen on the flat pad, one entry each; both Tick and Inflate empty it.
    /// </summary>
    private List<Enemy> collidingEnemies = new List<Enemy>();
    private ParticleSystem glowEffect, iceEffect;
    private SpriteAnimation spriteAnimation, flatGlowAnimation;

    [SerializeField]
    private RectCollider _collider;
    [SerializeField]
    private Pushable _pushable;
    /// <summary>
    /// Set only by CollisionCallback in the Flat state, then read and cleared by LateTick.
    /// </summary>
    private bool collidedWithPlayer;
    private State state;

    public int UpdateOrder { get { return Core.Constants.UpdateOrder.TeleportTarget; } }
    public int StartOrder { get { return Core.Constants.StartupOrder.TeleportTarget; } }
    public Position2D Position2D { get; private set; }
    public Vector2 Position { get { return Position2D.Position; } set { Position2D.Position = value; } }
    /// <summary>
    /// Only an inflated pad that is not mid-slide can be teleported to.
    /// </summary>
    public bool CanTeleport { get { return state == State.Inflated && !_pushable.IsMoving; } }
    public RectCollider Collider { get { return _collider; } }
    public bool IsFrozen { get { return _pushable.IsFrozen; } }

    [SerializeField]
    private AudioSource[] _disappearSound;
    [SerializeField]
    private AudioSource[] _inflateSound;
    [SerializeField]
    private AudioSource[] _iceBreakSound;
    [SerializeField]
    private AudioSource[] _launchEnemiesSounds;
    [SerializeField]
    private AudioSource[] _freezeSound;
    [SerializeField]
    private AudioSource[] _iceBlockStopSounds;
    [SerializeField]
    private AudioSource[] _icePushSound;
    [SerializeField]
    private AudioSource[] _pushSound;
    /// <summary>
    /// Looping ice-slide sound made in OnPushed while frozen; OnStopped, Despawn and Remove each
    /// stop and destroy it.
    /// </summary>
    private AudioSource icePushLoopSound;
    [SerializeField]
    private AudioSource[] _beamedSound;

    void Awake()
    {
        Position2D = GetComponent<Position2D>();
        // Paired with Remove, which takes the pad out of both the update manager and the active
        // room.
        Core.UpdateManager.Add(this);
        isActive = true;
        Services.World.ActiveRoom.AddObject(this);
    }

    /// <summary>
    /// Assumes Resolve already started resolvingCoroutine; isActive guards against removing from
    /// the update manager twice.
    /// </summary>
    private void Remove()
    {
        resolvingCoroutine.Stop();
        resolvingCoroutine = null;
        _pushable.ForceStop();
        _pushable.Deactivate();
        if (icePushLoopSound != null)
        {
            icePushLoopSound.Stop();
            Destroy(icePushLoopSound.gameObject);
        }
        if (isActive)
        {
            Core.UpdateManager.Remove(this);
            isActive = false;
        }
        Services.World.ActiveRoom.RemoveObject(this);
    }

    public void Initialize()
    {
        // The glow particles are built in Inflate rather than here, so glowEffect stays null until
        // the pad first inflates.
        spriteAnimation = Services.AnimationManager.CreateAnimation("TeleportTarget", transform);
        flatGlowAnimation = Services.AnimationManager.CreateAnimation("TeleportTargetFlatGlow", transform);
        iceEffect = new ParticleSystem("TeleportTargetFrozen", transform, false);
        Spawn();
        // BeamedCallback is removed only in Cleanup, unlike the collider and pushable callbacks
        // that Spawn and Despawn pair.
        Collider.BeamedCallback += OnBeamed;
    }

    /// <summary>
    /// Looping beam sound, created on the first OnBeamed call and destroyed by LateTick; isBeaming
    /// is the hit flag for the current frame.
    /// </summary>
    private AudioSource beamSource;
    private bool isBeaming;
    /// <summary>
    /// Called every frame the beam hits; LateTick stops the looped sound on the first frame without
    /// a hit.
    /// </summary>
    void OnBeamed(Vector2 vector)
    {
        if (beamSource == null)
        {
            beamSource = Services.AudioManager.Play(_beamedSound, (Vector2)transform.position, AudioManager.AudioLayer.World);
            beamSource.loop = true;
        }
        if (!beamSource.isPlaying)
        {
            beamSource.Play();
        }
        isBeaming = true;
    }

    public void Cleanup()
    {
        Collider.BeamedCallback -= OnBeamed;
        Despawn();
        Destroy(gameObject);
    }

    public void Spawn()
    {
        state = State.Flat;
        // Starts as true so the pad doesn't inflate on its first frame, since it is placed where
        // the player stands.
        collidedWithPlayer = true;
        flatGlowAnimation.Play("Idle");
        iceEffect.Emit = false;
        Position2D.Depth = Core.Constants.DepthOrder.TeleportTargetFlat;
        Position2D.SetDepth(flatGlowAnimation.GameObject.transform, Core.Constants.DepthOrder.TeleportTargetFlatGlow);
        flatGlowAnimation.Transform.localPosition += new Vector3(0, 0, -0.1f);
        // Each callback hooked from here down is unhooked by Despawn.
        Collider.Register();
        Collider.CollisionCallback += CollisionCallback;
        Collider.CollisionTags = Core.Collision.CollisionTags.TeleportTarget;

        _pushable.MovedCallback += OnMoved;
        _pushable.MeltedCallback += OnMelted;
        _pushable.PushedCallback += OnPushed;
        _pushable.StoppedCallback += OnStopped;

        spriteAnimation.Play("Flat");
        spriteAnimation.ReachedEnd += AnimationReachedEnd;
    }

    /// <summary>
    /// Pushable is deactivated here only while inflated; in other states it was never activated or
    /// is already off.
    /// </summary>
    public void Despawn()
    {
        if (state == State.Inflated)
        {
            // Despawn leaves the collider unregistered and tagged NoCollision, so the pad takes no
            // further collisions until Spawn runs again.
            _pushable.Deactivate();
        }
        state = State.Despawned;
        Collider.Unregister();
        Collider.CollisionCallback -= CollisionCallback;
        Collider.CollisionTags = Core.Collision.CollisionTags.NoCollision;

        _pushable.MovedCallback -= OnMoved;
        _pushable.MeltedCallback -= OnMelted;
        _pushable.PushedCallback -= OnPushed;
        _pushable.StoppedCallback -= OnStopped;

        spriteAnimation.ReachedEnd -= AnimationReachedEnd;

        if (icePushLoopSound != null)
        {
            icePushLoopSound.Stop();
            Destroy(icePushLoopSound.gameObject);
        }
    }

    /// <summary>
    /// Enemy overlaps are gathered during the frame and cleared at the next Tick, so Inflate only
    /// launches enemies touching it this frame.
    /// </summary>
    public void Tick()
    {
        collidingEnemies.Clear();
    }

    /// <summary>
    /// Inflates on the first frame after the player stops overlapping the flat pad; the flag is
    /// cleared each frame and set again by CollisionCallback.
    /// </summary>
    public void LateTick()
    {
        if (!collidedWithPlayer)
        {
            if (state == State.Flat)
            {
                Inflate();
            }
        }

        collidedWithPlayer = false;

        if (beamSource != null)
        {
            if (!isBeaming)
            {
                beamSource.Stop();
                Destroy(beamSource.gameObject);
                beamSource = null;
            }
        }
        isBeaming = false;
    }

    /// <summary>
    /// Switches to the looping "Inflated" animation whenever one ends while inflated, so the
    /// one-shot "Inflate" started in Inflate flows into it.
    /// </summary>
    private void AnimationReachedEnd(Core.IAnimatedObject obj)
    {
        if (state == State.Inflated)
        {
            spriteAnimation.Play("Inflated");
        }
    }

    private void Freeze()
    {
        // The IsFrozen guard, which reads the pushable, makes repeated ice hits play the sound and
        // switch effects only once; glowEffect exists here because only an inflated pad is frozen.
        if (!IsFrozen)
        {
            Services.AudioManager.PlayOneShot(_freezeSound, (Vector2)transform.position, AudioManager.AudioLayer.World);
            spriteAnimation.Play("Frozen");
            iceEffect.Emit = true;
            glowEffect.Emit = false;
            _pushable.Freeze();
        }
    }

    private void Thaw()
    {
        // Acts only when frozen, so OnMelted can call it without checking first.
        if (IsFrozen)
        {
            spriteAnimation.Play("Inflated");
            iceEffect.Emit = false;
            glowEffect.Emit = true;
            _pushable.Thaw();
        }
    }

    private void OnPushed(Core.Direction direction)
    {
        // A frozen pad slides, so its sound loops until OnStopped; an unfrozen push plays a single
        // sound instead.
        if (IsFrozen)
        {
            icePushLoopSound = Services.AudioManager.Play(_icePushSound, (Vector2)transform.position, AudioManager.AudioLayer.World);
            icePushLoopSound.loop = true;
        }
        else
        {
            // The direction's y is mirrored before being added to a half-tile offset: a vector of
            // (0, 1) becomes (0, -1), so the sound plays at the pad's position plus (0.5, -1.5).
            Vector3 offset = (Vector3)direction.GetVectorFromDirection();
            offset.y = -offset.y;
            Services.AudioManager.PlayOneShot(_pushSound, (Vector2)(transform.position + new Vector3(0.5f, -0.5f, 0) + offset), AudioManager.AudioLayer.World);
        }
    }

    private void OnMoved(Vector2 movement)
    {
        // Adds each step the pushable reports, so the pad's position follows the slide
        // incrementally rather than being set outright.
        Position += movement;
    }

    private void OnStopped(Core.Direction direction)
    {
        // Set by OnMelted when the block was still moving, so deactivation waits for this stop.
        if (deactivateOnNextStop)
        {
            _pushable.Deactivate();
        }
        if (IsFrozen)
        {
            if (icePushLoopSound != null)
            {
                icePushLoopSound.Stop();
                Destroy(icePushLoopSound.gameObject);
            }
            Services.AudioManager.PlayOneShot(_iceBlockStopSounds, (Vector2)transform.position, AudioManager.AudioLayer.World);
        }
    }

    /// <summary>
    /// ForceStop clears the coroutine handle, so IsMoving is false afterwards and Deactivate runs
    /// right away; glowEffect must exist, which holds once inflated.
    /// </summary>
    private void OnMelted()
    {
        // Thaw runs first to reset the ice look and the pushable; Despawn then unhooks the
        // pushable callbacks, this one included, so no later move reaches the pad.
        Thaw();
        Despawn();
        // A melted pad can no longer be a destination, so the player's active target is cleared.
        Services.Player.SetActiveTeleportTarget(null);
        Transform newParticle = Services.ParticleSystemManager.CreateParticleSystem("EnemyMelt", transform);
        // The melt particles sit at the pad's position plus MeltOffset, with the pad's y passed
        // separately, as the second argument, for depth.
        Position2D.Set2DPosition(newParticle, Position2D.Position + Core.Constants.PushBlock.MeltOffset, Position2D.Position.y);
        Services.AudioManager.PlayOneShot(_iceBreakSound, (Vector2)transform.position, AudioManager.AudioLayer.World);
        spriteAnimation.Play("Melt");
        spriteAnimation.Transform.localScale = new Vector3(0.76f, 0.88f, 1.0f);
        Position2D.SetDepth(spriteAnimation.GameObject.transform, Core.Constants.DepthOrder.BelowShadow);
        glowEffect.Emit = false;
        iceEffect.Emit = false;
        _pushable.ForceStop();
        if (_pushable.IsMoving)
        {
            deactivateOnNextStop = true;
        }
        else
        {
            _pushable.Deactivate();
        }
    }

    private void CollisionCallback(RectCollider self, RectCollider other)
    {
        switch(state)
        {
            // A flat pad watches only for the player and for enemies to launch later; ice bullets
            // do nothing until it inflates.
            case State.Flat:
                if ((other.CollisionTags & Core.Collision.CollisionTags.Player) != 0)
                {
                    collidedWithPlayer = true;
                }
                else if ((other.CollisionTags & Core.Collision.CollisionTags.Enemy) != 0
                    || (other.CollisionTags & Core.Collision.CollisionTags.PushblockReserver) != 0
                    || (other.CollisionTags & Core.Collision.CollisionTags.EnemyOnlyReserver) != 0)
                {
                    // Enemies and both kinds of reserver are looked up as Enemy; a collider whose
                    // Tag has no Enemy component is ignored, and Contains keeps one entry when
                    // several colliders belong to the same enemy.
                    if (other.Tag != null)
                    {
                        // Assumes every tagged collider's Tag is a Component; a non-Component Tag
                        // would throw on this cast.
                        Enemy collidedEnemy = ((Component)other.Tag).GetComponent<Enemy>();
                        if (collidedEnemy != null && !collidingEnemies.Contains(collidedEnemy))
                        {
                            collidingEnemies.Add(collidedEnemy);
                        }
                    }
                }
                break;
            case State.Inflated:
                // An inflated pad reacts only to ice bullets; states after Inflated never get
                // here, because Despawn unregisters the collider.
                if (!IsFrozen && (other.CollisionTags & Core.Collision.CollisionTags.IceBullet) != 0)
                {
                    Freeze();
                }
                break;

        }
    }

    private void Inflate()
    {
        Services.AudioManager.PlayOneShot(_inflateSound, (Vector2)transform.position, AudioManager.AudioLayer.World);
        state = State.Inflated;
        // From here on, depth follows the pad's position, so it sorts against other objects as it
        // is pushed.
        Position2D.AutoDepth = true;
        Position2D.Depth = Position2D.GetDepth(Position);
        spriteAnimation.Play("Inflate");
        flatGlowAnimation.Visible = false;
        // The pushable sits on the tile under the pad's position and from then on moves the pad
        // through OnMoved.
        _pushable.Activate(Position.ToTilePosition(), Core.Constants.TeleportBlock);
        // Keeps the TeleportTarget tag and adds PushBlock, so colliders can find it both as a
        // destination and as a block.
        Collider.CollisionTags = Core.Collision.CollisionTags.TeleportTarget | Core.Collision.CollisionTags.PushBlock;
        glowEffect = new ParticleSystem("TeleportTargetGlow", transform, true);
        // Enemies recorded while flat are launched once, with one sound for the whole group, and
        // the list is cleared so none is launched twice.
        foreach (Enemy enemy in collidingEnemies)
        {
            enemy.Launch();
        }
        if (collidingEnemies.Count > 0)
        {
            Services.AudioManager.PlayOneShot(_launchEnemiesSounds, (Vector2)transform.position, AudioManager.AudioLayer.World);
        }
        collidingEnemies.Clear();
    }

    private Coroutines.ICoroutineID resolvingCoroutine;
    public void Resolve()
    {
        // The sound plays before the state check, so an invalid call still plays it before
        // throwing.
        Services.AudioManager.PlayOneShot(_disappearSound, (Vector2)transform.position, AudioManager.AudioLayer.World);
        switch(state)
        {
            case State.Flat:
                flatGlowAnimation.Visible = false;
                break;
            case State.Inflated:
                _pushable.ForceStop();
                _pushable.Deactivate();
                glowEffect.Emit = false;
                break;
            default:
                // Resolving twice or after despawn lands here.
                throw new Exception("Should not be able to resolve when in a state other than Flat or Inflated.");
        }
        iceEffect.Emit = false;
        // Setting Resolving before Despawn makes Despawn's Inflated check fail, so the pushable
        // deactivated above is not deactivated again; Despawn then overwrites the state with
        // Despawned.
        state = State.Resolving;
        Services.Player.SetActiveTeleportTarget(null);
        Despawn();
        // The handle is kept so that Remove can stop the coroutine.
        resolvingCoroutine = Services.CoroutineManager.StartCoroutine(Resolving());
    }

    private IEnumerator Resolving()
    {
        // The poof particles are not stored; the pad never touches them again.
        ParticleSystem poof = new ParticleSystem("TeleportTargetTeleport", transform, true);
        spriteAnimation.Play("Explode");
        spriteAnimation.GameObject.transform.localPosition = new Vector3(0.46f, -0.2f, 0);
        Position2D.SetDepth(spriteAnimation.GameObject.transform, Core.Constants.DepthOrder.DeadEnemies);
        // The fade starts only after the "Explode" animation has finished.
        while (!spriteAnimation.IsDone)
        {
            yield return null;
        }
        while (spriteAnimation.Alpha > 0.0f)
        {
            // Fades 1/120 per frame, about two seconds at 60 frames per second.
            spriteAnimation.Alpha -= 1.0f / 120.0f; // two seconds
            yield return null;
        }
        Remove();
        // Remove has already run, so the state is set only after the object has left the room.
        state = State.Resolved;
    }

    private bool deactivateOnNextStop;
    private bool isActive;
    /// <summary>
    /// Called by the player when the player lands on this.
    /// </summary>
    public void Teleport(RectCollider collidingObject)
    {
        // A collider whose Tag is not ITeleportable is not moved, but the pad still resolves.
        var teleportable = collidingObject.Tag as Core.ITeleportable;
        if (teleportable != null)
        {
            teleportable.Teleport(Position.ToTilePosition());
        }
        // Resolve throws for any state but Flat or Inflated, so a second Teleport on the same pad
        // throws after moving the teleportable.
        Resolve();
    }

    /// <summary>
    /// The pad does nothing while the room is entered or during the pre-exit and exit phases; only
    /// the end of the exit acts.
    /// </summary>
    public void EnterTransitionBegin() { }
    public void EnterTransitionTick(float f) { }
    public void EnterTransitionEnd() { }
    public void PreExitBegin() { }
    public void PreExitTick(float f) { }
    public void PreExitEnd() { }
    public void ExitTransitionBegin() { }
    public void ExitTransitionTick(float f) { }

    /// <summary>
    /// Leaving the room removes the pad whatever its state.
    /// </summary>
    public void ExitTransitionEnd()
    {
        Remove();
    }
}
