using System;
using System.Collections;
using Coroutines;
using Input;
using UnityEngine;
using Core;
using Core.Collision;
using Core.ConstantTypes;
using Core.Utility;
using World;
using World.Interfaces;
using Random = UnityEngine.Random;
using Constants = Core.Constants;

/// <summary>
/// Controls the ghost enemy
/// </summary>
public class Ghost : Enemy {
    [SerializeField]
    private AudioSource[] _captureIttleSounds;
    [SerializeField]
    private AudioSource[] _floatsDownSounds;
    [SerializeField]
    private AudioSource[] _floatsSounds;
    [SerializeField]
    private AudioSource[] _floatsUpSounds;
    [SerializeField]
    private AudioSource[] _flySounds;
    [SerializeField]
    private AudioSource[] _laughSound;
    
    private ICoroutineID moveCoroutine;
    private Vector2 originalSpriteLocalPosition;
    private SpriteAnimation sprite;
    private string currentAnimation;
    private float transitionAnimationCooldown;
    private AudioSource loopSound;

    /// <summary>
    /// Gets the type of this object
    /// </summary>
    public override ObjectType Type {
        get { return ObjectType.Ghost; }
    }

    /// <summary>
    /// Gets the update priority order
    /// </summary>
    public override int UpdateOrder {
        get { return Constants.UpdateOrder.Ghost; }
    }

    /// <summary>
    /// Gets the start priority order
    /// </summary>
    public override int StartOrder {
        get { return Constants.StartupOrder.Ghost; }
    }

    /// <summary>
    /// Gets or sets the enemy's position
    /// </summary>
    public Vector2 Position {
        get { return Position2D.Position; }
        set { Position2D.Position = value; }
    }

    /// <summary>
    /// Creates the visual components. This is called when parenting occour
    /// </summary>
    /// <param name="tilePosition">Position in the room grid</param>
    /// <param name="owningRoom">The room that owns this object</param>
    public override void CreateVisuals(Point tilePosition, IRoom owningRoom) {
        base.CreateVisuals(tilePosition, owningRoom);
        sprite = Services.AnimationManager.CreateAnimation("Ghost", transform);
        Set(Constants.Ghost, sprite.GameObject, false);
    }

    /// <summary>
    /// Initializes the component
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        originalSpriteLocalPosition = sprite.GameObject.transform.localPosition;
    }

    /// <summary>
    /// Cleans up the component
    /// </summary>
    public override void Cleanup() {
        base.Cleanup();
        sprite.Destroy();
    }

    /// <summary>
    /// Called when the enemy has been spawned
    /// </summary>
    protected override void OnSpawn() {
        base.OnSpawn();
        moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
    }

    /// <summary>
    /// Called when the enemy need to be hidden
    /// </summary>
    public override void Stop() {
        base.Stop();
        sprite.Visible = false;
        moveCoroutine.Stop();
        moveCoroutine = null;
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
    /// Ticks the object
    /// </summary>
    public override void Tick() {
        base.Tick();
        Services.CutsceneManager.Trigger(CutsceneTrigger.GhostCutscene, Character.Collider.Center);
    }

	private IEnumerator Move() {
        // Play initial animation
		sprite.Play(currentAnimation = "Float");
        // Rising state is sticky: 1 once within the rising radius, -1 once beyond the falling
        // radius, and unchanged in between, so the ghost does not flicker between states near one
        // threshold.
        int risingValue = 0;
	    bool caughtPlayer = false;

        // Play the idle sound
	    PlayIdleSound();

        // The main loop
	    while (true) {
            // Keep track of the transition animation cooldown
	        transitionAnimationCooldown -= Constants.Elapsed;

            // Get some positions
	        Vector2 position = transform.position;
	        // Target is the player's position plus PlayerOffset, not the player itself; the kill
	        // check and the final snap both use this same point.
	        Vector2 move = (Vector2)Services.Player.transform.position + Constants.Ghost.PlayerOffset - position;
	        Vector2 direction = move.normalized;
	        Vector2 step = direction * Constants.Elapsed * Data.MoveSpeed;

            // Check if the ghost need to rise or descend
	        if (move.sqrMagnitude < Constants.Ghost.LengthBeforeRisingSqr) {
	            risingValue = 1;
	        } else if (move.sqrMagnitude > Constants.Ghost.LengthBeforeFallingSqr) {
	            risingValue = -1;
	        }

            // Rising logic
	        if (risingValue > 0) {
	            Vector3 localPosition = sprite.Transform.localPosition;
	            float localStep = Constants.Ghost.AttackRiseSpeed * Constants.Elapsed;

	            // Clamps to AttackHeight when the remaining gap is no larger than one frame's
	            // step, so the sprite never overshoots; the loop only ends once the player is
	            // caught and the sprite is fully risen.
	            if (Constants.Ghost.AttackHeight - localPosition.y <= localStep) {
	                localPosition.y = Constants.Ghost.AttackHeight;
	                if (caughtPlayer) {
	                    break;
	                }
	            } else {
	                localPosition.y += localStep;
	                // The cooldown stops the transition animation from restarting every frame when
	                // the ghost hovers near a threshold.
	                if (transitionAnimationCooldown <= 0f && currentAnimation == "Float") {
	                    transitionAnimationCooldown = Constants.Ghost.TransitionAnimationCooldown;
	                    sprite.Play(currentAnimation = "AttackTransition");
						Services.AudioManager.PlayOneShot(_floatsUpSounds, transform.position);
	                } else if (currentAnimation == "AttackTransition" && sprite.IsDone) {
	                    sprite.Play(currentAnimation = "AttackLoop");
						PlayAttackSound();
	                }
	            }

	            sprite.Transform.localPosition = localPosition;
	        } else if (risingValue < 0) {
                // Move down if necessary
	            Vector3 localPosition = sprite.Transform.localPosition;
	            if (localPosition.y > originalSpriteLocalPosition.y) {
	                float localStep = Constants.Ghost.AttackRiseSpeed * Constants.Elapsed;

	                if (localPosition.y - originalSpriteLocalPosition.y <= localStep) {
	                    localPosition.y = originalSpriteLocalPosition.y;
	                } else {
	                    localPosition.y -= localStep;
	                }
	            }

                // Position visuals
	            sprite.Transform.localPosition = localPosition;

                // Stop animating
	            if (transitionAnimationCooldown <= 0f && currentAnimation == "AttackLoop") {
	                transitionAnimationCooldown = Constants.Ghost.TransitionAnimationCooldown;
	                sprite.Play(currentAnimation = "AttackTransition");
					Services.AudioManager.PlayOneShot(_floatsDownSounds, transform.position);
	            } else if (currentAnimation == "AttackTransition" && sprite.IsDone) {
	                sprite.Play(currentAnimation = "Float");
	                PlayIdleSound();
	            }
	        }

            // Check if the ghost reached the player
	        if (step.sqrMagnitude * Constants.Ghost.KillAreaMultiplier >= move.sqrMagnitude) {
	            // Disable the player and boot him to the ghost position
	            Input.Manager.CurrentLayer = Input.Layer.CutScene;
	            Services.Player.StopFingMoving();
	            Services.Player.Character.CancelFlickering(true);
	            caughtPlayer = true;

                // Deactivate other enemies
                Services.World.ActiveRoom.DeactivateAllEnemies(this);

	            // Inner chase runs while the player is held in the cutscene layer; it ends by
	            // snapping exactly onto the target once one step would reach or pass it.
	            while (true) {
	                // Snap to the player position if we reached our goal
	                if (step.sqrMagnitude >= move.sqrMagnitude) {
	                    transform.position = Services.Player.transform.position + (Vector3)Constants.Ghost.PlayerOffset;
	                    break;
	                }

	                // Step and move are recomputed each frame because the player can still be
	                // pushed after being stopped.
	                transform.position = position + step;
	                position = transform.position;
	                move = (Vector2)Services.Player.transform.position + Constants.Ghost.PlayerOffset - position;
	                direction = move.normalized;
	                step = direction*Constants.Elapsed*Data.MoveSpeed;

	                Position2D.Set2DPositionAutoDepth(transform, Position);
                    yield return null;
	            }
	        } else {
                // Move to our position
	            transform.position = position + step;
	        }

	        Position2D.Set2DPositionAutoDepth(transform, Position);
            yield return null;
	    }

        // Play end animation
	    Services.Player.Alpha = 0f;
	    sprite.Play(currentAnimation = "AttackFinish");

        // Play audio
        Destroy(loopSound.gameObject);
        Services.AudioManager.PlayOneShot(_captureIttleSounds);
        // startTime delays the laugh relative to the capture sound.
        Services.AudioManager.PlayOneShot(_laughSound, startTime: 1.90f);

        // Wait a while
        yield return Core.Utility.Coroutines.WaitForTime(0.80f);

        // Fade out
        sprite.GameObject.layer = 10;
        Services.PlayerCamera.camera.targetTexture = Services.WorldCamera.camera.targetTexture;
        Services.PlayerCamera.camera.enabled = true;
        Services.HUD.FadeOut(0.5f);
        Services.WorldCamera.Curtains.ForceOpen();
        float counter = 0;
        // Curtain stage is driven from 0 to 1 over one second of game frames.
        while ((counter += Constants.Elapsed) < 1.0f) {
            Services.WorldCamera.Curtains.SetCurtainStage(counter);
            yield return null;
        }
        yield return Core.Utility.Coroutines.WaitForTime(1.0f);
        yield return Services.PostProcessCamera.Fade(0.5f, false);
        Services.PostProcessCamera.Overlay.Multiplier = 0f;
        Services.WorldCamera.Curtains.ForceClose();
        // The room restart comes after the post-process fade finishes, so the reset is not
        // visible.
        Services.World.RestartRoom(true);
        Services.CoroutineManager.StartCoroutine(Services.Player.AfterRestartRoomFadeBack());

        // Cleared so Stop/OnDespawn are not handed a finished coroutine; those call Stop on it
        // without a null check.
        moveCoroutine = null;
	}

    /// <summary>
    /// Attack and idle loops share one loopSound slot; the previous loop is destroyed first so only
    /// one plays. It is parented to the ghost so it follows it.
    /// </summary>
    private void PlayAttackSound() {
        if (loopSound != null) {
            Destroy(loopSound.gameObject);
        }

        loopSound = Services.AudioManager.Play(_floatsSounds, transform.position);
        loopSound.transform.parent = transform;
        loopSound.transform.localPosition = Vector3.zero;
    }

    private void PlayIdleSound() {
        if (loopSound != null) {
            Destroy(loopSound.gameObject);
        }

        loopSound = Services.AudioManager.Play(_flySounds, transform.position);
        loopSound.transform.parent = transform;
        loopSound.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Called when the object dies
    /// </summary>
    protected override void OnDeath() {
        base.OnDeath();
        moveCoroutine.Stop();
    }

    /// <summary>
    /// Called when the object has died
    /// </summary>
    protected override void OnDied() {
        base.OnDied();
        // Pushes the sprite back in z and below the shadow so the corpse draws under living
        // objects.
        sprite.GameObject.transform.localPosition += new Vector3(0f, 0f, 1f);
	    Position2D.SetDepth(sprite.GameObject.transform, Constants.DepthOrder.BelowShadow);
    }

    /// <summary>
    /// Makes the normal die effect
    /// </summary>
    protected override IEnumerator NormalDieEffect() {
        Character.ShadowSprite.Visible = false;
        sprite.Play("Explode");
        return base.NormalDieEffect();
    }

    protected override IEnumerator FlyDieEffect() {
        sprite.Paused = true;
        return base.FlyDieEffect();
    }

    protected override IEnumerator MeltDieEffect() {
        sprite.Visible = false;
        return base.MeltDieEffect();
    }

    private void LateUpdate() {
        // Fix audio positions
        if (loopSound != null) {
            // Re-projects the parented loop sound into audio space every frame after movement.
            loopSound.transform.position = AudioManager.ToAudioPosition(loopSound.transform.position);
        }
    }
}
