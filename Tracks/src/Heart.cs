/*
 * Spawns a pickup heart that pops up, falls under a fixed per-frame gravity onto the ground, lands
 * and then waits to be collected. Create sets the launch velocity, builds the heart and shadow
 * sprites, starts the Behaviour coroutine with ActualDestroy as its finalizer, and adds the heart
 * to the active room. Behaviour animates the fall and registers the collider only after landing,
 * so Collision can fire only on a resting heart. Both Collision and ExitTransitionBegin go through
 * Destroy, which detaches the heart from the room and the collider and stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using Core.Collision;
using System;
using Core.Utility;
using World.Interfaces;
using Core;
using Coroutines;
using static Core.Constants;

class Heart : MonoBehaviour, IRoomObjectTransitions
{
    private const float DeltaTime = 1.0f / 60.0f;

    [SerializeField]
    private RectCollider _collider;
    [SerializeField]
    private AudioSource[] _pickupSounds;
    [SerializeField]
    private AudioSource[] _dropSounds;

    //Main coroutine.
    private ICoroutineID coroutine;
    private SpriteAnimation sprite;
    private SpriteAnimation shadowSprite;
    Vector2 velocity;
    Vector3 shadowScale;

    public void Create(Vector3 position, float spreadFactor = 1.0f)
    {
        transform.position = position;
        // y is mirrored to be non-negative so the heart always starts by rising, and x is cut to a
        // fifth; e.g. a sample of (0.4, -0.6) with spreadFactor 1 becomes (1.0, -1.5), then (0.2,
        // 1.5).
        velocity = UnityEngine.Random.insideUnitCircle * 2.5f * spreadFactor;
        if (velocity.y < 0) { velocity.y = -velocity.y; }
        velocity.x *= 0.2f;
        sprite = Services.AnimationManager.CreateAnimation("Heart", transform);
        sprite.Play("Air");
        // The sprite's local y is its height above the ground, and Behaviour keeps falling until
        // it reaches 0.
        sprite.Transform.localPosition = new Vector3(0, 1.0f);
        shadowSprite = Services.AnimationManager.CreateAnimation("ShadowBlob", transform);
        shadowSprite.Play("Character");
        shadowSprite.Alpha = 0.33f;
        shadowScale = new Vector3(0.33f, 0.2f, 0.33f);
        // Starts at zero scale, and Behaviour sets it every frame from the current height.
        shadowSprite.Transform.localScale = Vector3.zero;
        shadowSprite.Transform.localPosition = new Vector3(0.02f, -0.105f);
        coroutine = Services.CoroutineManager.StartCoroutine(Behaviour(), new Finalizer(ActualDestroy)); 
        _collider.CollisionCallback += Collision;
        Services.World.ActiveRoom.AddObject(this);
    }

    public void Destroy()
    {
        Services.World.ActiveRoom.RemoveObject(this);
        _collider.CollisionCallback -= Collision;
        _collider.Unregister();
        coroutine.Stop();
    }

    /// <summary>
    /// Advances one fixed 1/60 step per yielded frame, so the motion speed follows the frame rate.
    /// Gravity nets to -12 units/s² (-0.2 per frame on y), and x loses 5% per frame.
    /// </summary>
    public System.Collections.IEnumerator Behaviour()
    {
        while (sprite.Transform.localPosition.y > 0)
        {
            Vector2 localPosition = sprite.Transform.localPosition;
            localPosition += new Vector2(0, velocity.y) * DeltaTime;
            sprite.Transform.localPosition = localPosition;

            Vector3 position = transform.position;
            position += new Vector3(velocity.x, 0, 0) * DeltaTime;
            transform.position = position;

            velocity += new Vector2(0, -10.0f * 1.2f) * 0.5f * 2.0f * DeltaTime;
            velocity.x *= 0.95f;
            // The interpolation parameter is height / 1.2, so it is 0 on the ground and 1 at 1.2
            // units up, blending between the full shadow size and 0.1.
            shadowSprite.Transform.localScale = Misc.LinearStep(shadowScale, new Vector3(0.1f, 0.1f, 0.1f), sprite.Transform.localPosition.y / (1.2f));
            yield return null;
        }
        {
            Vector2 localPosition = sprite.Transform.localPosition;
            localPosition.y = 0;
            sprite.Transform.localPosition = localPosition;
        }
        sprite.Play("Land");
        Services.AudioManager.PlayOneShot(_dropSounds, transform.position);
        Position2D.SetDepth(sprite.GameObject.transform, DepthOrder.BelowShadow);
        Position2D.SetDepth(shadowSprite.GameObject.transform, DepthOrder.BelowShadow - 0.005f);
        
        while (!sprite.IsDone)
        {
            yield return null;
        }
        sprite.Play("Idle");
        yield return null;
        // Registered only after the Land animation has finished and one more frame has passed, so
        // a heart that is still falling cannot be collected.
        _collider.Register();

        // Keeps the coroutine alive until Destroy stops it.
        while (true)
        {
            yield return null;
        }
    }

    void ActualDestroy(ICoroutineID id)
    {
        Destroy(gameObject);
    }

    void Collision(RectCollider self, RectCollider other)
    {
        // Matches the player's collider or any collider whose tag is a melee weapon.
        if ((other.CollisionTags & CollisionTags.Player) != 0 || ((other.Tag as MeleeWeapon) != null))
        {
            Destroy();
            Services.Player.SetHealth(Services.Player.Health + 4);
            Services.AudioManager.PlayOneShot(_pickupSounds, transform.position);
            Services.CutsceneManager.Trigger(Cutscene.CostumeChange);
        }
    }

    #region IRoomObjectTransitions implementation

    public void EnterTransitionBegin()
    {
       
    }

    public void EnterTransitionTick(float f)
    {

    }

    public void EnterTransitionEnd()
    {
    }

    public void PreExitBegin()
    {
    }

    public void PreExitTick(float f)
    {
    }

    public void PreExitEnd()
    {
    }
	public void ExitTransitionBegin ()
	{
		Destroy();
	}

	public void ExitTransitionTick (float f)
	{

	}

	public void ExitTransitionEnd ()
	{
		
	}

	#endregion

}
