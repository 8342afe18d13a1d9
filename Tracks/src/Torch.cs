/*
 * A torch trigger prop lights when struck by a burning melee weapon and goes out when hit by an
 * ice bullet. Lighting and putting it out also activate or deactivate its trigger, unless the
 * trigger group has locked it. `Tick`, `LateTick` and `Collided` share flags so each continuous
 * overlap counts as one hit. The room transition methods run in order: `CreateVisuals` builds the
 * particles, animation, light and sound; `EnterTransitionBegin` sets the starting state;
 * `EnterTransitionEnd` registers it; `PreExitBegin` unregisters it; the exit methods fade the
 * light out; `DestroyVisuals` frees everything.
 */
using System.Collections;
using Core;
using Core.Collision;
using Core.Utility;
using Coroutines;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
///     Torch prop.
/// </summary>
internal class Torch : PrefabListItem, IUpdatable, IRoomObjectTransitions, ITriggerObject, IRoomObject
{
    [SerializeField]
    private RectCollider _triggerCollider;

    [SerializeField]
    private AudioSource[] _fireSounds;
    [SerializeField]
    private AudioSource[] _kindleSound;
    [SerializeField]
    private AudioSource[] _extinguishSound;

    /// <summary>
    /// A looping fire sound created once in `CreateVisuals` and then started and stopped by
    /// `Ignite` and `Extinguish`.
    /// </summary>
    private AudioSource fireSound;

    private SpriteAnimation spriteAnimation;

    private Transform particleSystemTransform;
	
	private ParticleEmitter emitter;
    private LightSource lightSource;

    private Animation glowAnimation;

    /// <summary>
    /// Handle to the light fade that is currently running, so the next fade can stop it first and
    /// two fades never change the intensity at once.
    /// </summary>
    private ICoroutineID lightsCoroutine;

    /// <summary>
    /// `Collided` sets this flag. `Tick` moves it to `collisionLastFrame` and clears it.
    /// </summary>
    private bool collisionThisFrame;
    private bool collisionLastFrame;
    /// <summary>
    /// While true, a continuing overlap is not counted as a new hit.
    /// </summary>
    private bool collisionImmune;

    /// <summary>
    /// Full light intensity taken from the light source in `CreateVisuals`; it is the target of
    /// `LightsOn` and the value restored by `LightsOut`.
    /// </summary>
    private float lightIntensity;

    /// <summary>
    /// False while the group holds the torch locked, so lighting or putting it out only changes
    /// visuals and leaves the trigger as it is.
    /// </summary>
    private bool canChangeTriggerStatus;

    public override ObjectType Type
    {
        get { return ObjectType.TriggerTorch; }
    }

    /// <summary>
    ///     Trigger reference.
    /// </summary>
    public ITrigger Trigger
    {
        get; set;
    }

    public Transform Transform
    {
        get { return this.transform; }
    }

    public int UpdateOrder
    {
        get { return Constants.UpdateOrder.Trigger; }
    }

    public int StartOrder
    {
        get { return Constants.StartupOrder.Trigger; }
    }

    public Vector3 SparklePosition
    {
        // Half a tile right and down from the torch's position; a torch at (3,-2,0) sparkles at
        // (3.5,-2.5,0).
        get { return transform.position + new Vector3(0.5f, -0.5f, 0.0f); }
    }

    public bool IsBurning
    {
        // True when either this trigger or its whole group is activated.
        get { return (Trigger.IsGroupActivated || Trigger.IsActivated); }
    }

    public void Initialize()
    {
        // The collider's `Tag` is set to this torch, and its callback routes hits to `Collided`.
        _triggerCollider.CollisionCallback += Collided;
        _triggerCollider.Tag = this;
    }

    public void Cleanup()
    {

    }

    public void Tick()
    {
        // Ends the previous frame: last frame's contact flag is saved and this frame's is cleared
        // for new collisions.
        collisionLastFrame = collisionThisFrame;
        collisionThisFrame = false;
    }

    public void LateTick()
    {
        // if last frame there was a collision, and now there isn't,
        // then the collision immunity can be reset for the next legitimate hit
        if (collisionLastFrame && !collisionThisFrame)
        {
            collisionImmune = false;
        }
    }

    private void Ignite()
    {
        // The sound, particles, light fade and "Active" animation are all started together.
        fireSound.Play();
        emitter.emit = true;

        Position2D.Set2DPositionAutoDepth(emitter.transform,
            new Vector2(emitter.transform.position.x,
                        -emitter.transform.position.y));

        // If lights are in the process of turning off
        // stop and turn them on instead
        lightsCoroutine.Stop();
        lightsCoroutine = Services.CoroutineManager.StartCoroutine(LightsOn(1.25f));

        spriteAnimation.Play("Active");
    }

    private void Extinguish()
    {
        Services.AudioManager.PlayOneShot(_extinguishSound, transform.position);

        fireSound.Stop();
        emitter.emit = false;

        // If the lights are in the process of turning on
        // stop and turn them off instead.
        lightsCoroutine.Stop();
        lightsCoroutine = Services.CoroutineManager.StartCoroutine(LightsOut(1.25f));

        spriteAnimation.Play("Idle");
    }

    private void Activate()
    {
        Ignite();

        // The trigger follows the flame only while the group allows changes.
        if(canChangeTriggerStatus)
            Trigger.Activate();
    }

    private void Deactivate()
    {
        Extinguish();

        if (canChangeTriggerStatus)
            Trigger.Deactivate();
    }

    /// <summary>
    ///     Collision handler.
    /// </summary>
    /// <param name="self">Collider this torch.</param>
    /// <param name="other">Colliding collider.</param>
    private void Collided(RectCollider self, RectCollider other)
    {
        collisionThisFrame = true;
        // Immunity is read before this hit changes it, so the ice check below still works on the
        // first contact.
        bool wasImmune = collisionImmune;

        if(!collisionImmune)
        {
            collisionImmune = true;

            // The weapon component is looked up on the parent of the colliding object.
            MeleeWeapon meleeWeapon = other.gameObject.transform.parent.GetComponent<MeleeWeapon>();

            // if the torch is hit by a flaming weapon, ignite
            if(meleeWeapon != null)
            {
                if(meleeWeapon.IsBurning)
                {
                    Activate();
                    return;
                }
            }
        }

        // a water impact puts the torch out, once an overlap
        if(!wasImmune && (other.CollisionTags | CollisionTags.IceBullet) == other.CollisionTags)
        {
            // The condition ORs in the `IceBullet` bit and compares: it is true only when that bit
            // is already set, because the OR then changes nothing. It also fires only on the first
            // contact of an overlap.
            Deactivate();
        }
    }

    private IEnumerator LightsOn(float speed)
    {
        Services.AudioManager.PlayOneShot(_kindleSound, transform.position);

        // Every fade-in starts from zero, even if a fade-out was stopped halfway.
        lightSource.Intensity = 0f;
        lightSource.IsActive = true;

        // Ramps up by `Elapsed * speed` per frame and is capped at `lightIntensity`; at speed 1.25
        // and intensity 1 this takes about 0.8 s.
        while(lightSource.Intensity < lightIntensity)
        {
            lightSource.Intensity += Constants.Elapsed * speed;
            
            if(lightSource.Intensity > lightIntensity)
            {
                lightSource.Intensity = lightIntensity;
            }

            yield return null;
        }

        // The glow animation starts only after the light reaches full intensity.
        glowAnimation.Play();
    }

    private IEnumerator LightsOut(float speed)
    {
        glowAnimation.Stop();

        // The last step may take the intensity below zero before the loop exits.
        while(lightSource.Intensity > 0f)
        {
            lightSource.Intensity -= Constants.Elapsed * speed;
            yield return null;
        }

        lightSource.IsActive = false;
        // Once the light is inactive, the full intensity is restored, so the light source again
        // holds its configured value.
        lightSource.Intensity = lightIntensity;
    }

    public void CreateVisuals(Point tilePosition, IRoom owningRoom)
    {
        Position2D.Set2DPosition(transform,
                                 tilePosition,
                                 Constants.DepthOrder.Torch);

        // Particles start off and only emit once the torch is lit.
        particleSystemTransform = Services.ParticleSystemManager.CreateParticleSystem("Torch", transform);
        emitter = particleSystemTransform.GetComponent<ParticleEmitter>();
        emitter.emit = false;

        spriteAnimation = Services.AnimationManager.CreateAnimation("Torch", transform);

        lightSource = this.gameObject.GetComponent<LightSource>();
        lightSource.Create(tilePosition, owningRoom);

        // Read after `Create`, so the fade target is the intensity the light was configured with.
        lightIntensity = lightSource.Intensity;

        glowAnimation = this.gameObject.GetComponent<Animation>();

        // The sound is played and stopped at once, which leaves an `AudioSource` that `Ignite` can
        // restart.
        fireSound = Services.AudioManager.Play(_fireSounds, transform.position);
        fireSound.Stop();
    }

    public void DestroyVisuals(IRoom owningRoom)
    {
        // Any running fade is stopped before the light it changes is destroyed.
        lightsCoroutine.Stop();
        lightsCoroutine = null;

        lightSource.Destroy();
        spriteAnimation.Destroy();

        Destroy(particleSystemTransform.gameObject);
        Destroy(fireSound.gameObject);
    }

    public void EnterTransitionBegin()
    {
        // If the group is already solved and has no linked gates, the torch starts lit and is
        // locked. Otherwise it is reset to unlit and listens for group-wide changes.
        if(Trigger.IsGroupActivated && !Trigger.HaveLinkedGates)
        {
            Ignite();

            // Locked here, so later hits leave the group's finished state as it is.
            canChangeTriggerStatus = false;
        }
        else
        {
            canChangeTriggerStatus = true;
            // The trigger is reset on room entry, so a puzzle that is not solved starts with every
            // torch out.
            Trigger.Deactivate();

            // These handlers are added only in this branch. `PreExitBegin` removes both every
            // time, and removing a handler that was never added has no effect.
            Trigger.Group.AllTriggersActivated += Lock;   
            Trigger.Group.AllTriggersDeactivated += Reset;

            emitter.emit = false;
            lightSource.IsActive = false;

            spriteAnimation.Play("Idle");
        }
    }

    private void Lock(ITriggerGroup triggerGroup)
    {
        // When every trigger in the group is active, the torch stops changing its trigger.
        canChangeTriggerStatus = false;
    }

    private void Reset(ITriggerGroup triggerGroup)
    {
        // When the whole group is deactivated, the torch is unlocked and put out.
        canChangeTriggerStatus = true;
        Deactivate();
    }

    public void EnterTransitionTick(float f)
    {

    }

    public void EnterTransitionEnd()
    {
        // Collisions and updates start only once the entry transition is over.
        _triggerCollider.Register();

        UpdateManager.Add(this);
        Trigger.Group.TriggerObjects.Add(this);
    }

    public void PreExitBegin()
    {      
        // The torch is taken out of its group, collision and updates before the room starts to
        // leave.
        Trigger.Group.TriggerObjects.Remove(this);

        _triggerCollider.Unregister();

        UpdateManager.Remove(this);

        // Removed here so the group's events don't call this torch after it has left.
        Trigger.Group.AllTriggersActivated -= Lock;
        Trigger.Group.AllTriggersDeactivated -= Reset;
    }

    public void PreExitTick(float f)
    {

    }

    public void PreExitEnd()
    {

    }

    public void ExitTransitionBegin()
    {
        // Leaving the room fades the light out without changing the trigger or the sound.
        emitter.emit = false;
        lightsCoroutine.Stop();
        lightsCoroutine = Services.CoroutineManager.StartCoroutine(LightsOut(1.25f));
    }

    public void ExitTransitionTick(float f)
    {

    }

    public void ExitTransitionEnd()
    {
        // Any fade still running when the exit ends is stopped and its handle dropped.
        lightsCoroutine.Stop();
        lightsCoroutine = null;
    }
}
