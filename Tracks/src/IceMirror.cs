/*
 * An ice block placed on a tile and facing a direction, which acts as a collider for a fixed time
 * and then melts. Freeze positions it, records the tile type under it, starts the Frozen
 * coroutine, creates its sprite and adds it to the active room. Frozen picks the sprite variant,
 * runs the freeze countdown, then plays the melt animation and calls Remove. Shatter only zeroes
 * the countdown, so a shattered block still follows the normal melt path. Remove tears down the
 * sprite, collider and particles once, guarded by isRemoved, and is also reached from
 * ExitTransitionEnd when the room is left.
 */
using System.Collections;
using Core;
using Core.Collision;
using static Core.Constants;
using Core.Utility;
using UnityEngine;
using World;
using World.Interfaces;
using Coroutines;
 
[RequireComponent(typeof(Position2D))]
public class IceMirror : MonoBehaviour, IRoomObjectTransitions
{
	private const float DeltaTime = 1.0f / 60.0f;

	[SerializeField]
	private RectCollider _bodyCollider;
	[SerializeField]
	private AudioSource[] _iceBreakSound;
	[SerializeField]
	private AudioSource[] _iceFreezeSound;

	SpriteAnimation spriteAnimation;
	ICoroutineID frozenCoroutine;
	Position2D position2D;
	Core.Direction direction;
	TileType tileValue;
	ParticleEmitter frozenEmitter;
	float freezeTimer;
	bool isRemoved;

	public bool IsFrozen
	{
		// True while the Frozen coroutine is running; Frozen clears the field just before it
		// removes the block.
		get { return frozenCoroutine != null; }
	}

	public Vector2 Position
	{
		get { return this.position2D.Position; }
		set { this.position2D.Position = value; }
	}

	public void Freeze(Vector2 position2D, Core.Direction direction)
	{
		this.position2D = this.gameObject.GetComponent<Position2D>();
		this.Position = position2D;
		this.direction = direction;
		frozenCoroutine = Services.CoroutineManager.StartCoroutine(Frozen());
		spriteAnimation = Services.AnimationManager.CreateAnimation("IceMirror", transform);
        Point pos = Position.ToTilePosition();
		tileValue = Services.World.GetTileTypeAt(pos);
		Services.World.ActiveRoom.AddObject(this);

        Services.AudioManager.PlayOneShot(_iceFreezeSound, transform.position);
	}

	IEnumerator Frozen()
	{
		_bodyCollider.Register();
		_bodyCollider.CollisionCallback += OnCollision;
		// Tagging the collider with this block lets other collision handlers find it through
		// other.Tag.
		_bodyCollider.Tag = this;
        string dirString;
		// Wall corner tiles choose a corner-shaped variant, and any other tile falls back to the
		// name of the facing direction; e.g. Direction.Left gives "IceMirrorLeft" and later
		// "IceMirrorMeltLeft".
		switch(tileValue)
		{
		case TileType.WallCornerRightUp:
			dirString = "RightUp";
			break;
		case TileType.WallCornerUpLeft:
			dirString = "UpLeft";
			break;
		case TileType.WallCornerLeftDown:
			dirString = "LeftDown";
			break;
		case TileType.WallCornerDownRight:
			dirString = "DownRight";
			break;
		default:
			dirString = direction.ToString();
			break;
		}
        spriteAnimation.Play("IceMirrorUp");
        spriteAnimation.Play("IceMirror" + dirString);

		frozenEmitter = (Services.ParticleSystemManager.CreateParticleSystem("IceMirror", this.gameObject.transform)).GetComponent<ParticleEmitter>();
		freezeTimer = IceWand.WallFreezeTime;
		// Counts down in fixed 1/60 steps, one per frame. Shatter sets the timer to 0, which ends
		// the loop on the next frame.
		while(freezeTimer > 0)
		{
			freezeTimer -= DeltaTime;
			yield return null;
		}
		// The collider is removed before the melt animation, so a melting block no longer blocks
		// or reacts to weapons.
		_bodyCollider.CollisionCallback -= OnCollision;
		_bodyCollider.Unregister();
		
        spriteAnimation.Play("IceMirrorMelt" + dirString);
        while (!spriteAnimation.IsDone)
        {
            yield return null;
        }
		frozenCoroutine = null;
		Remove(false);
	}
	
    void Remove(bool duringRoomRemoval)
    {
        if (!isRemoved)
        {
            frozenCoroutine.Stop();
            frozenCoroutine = null;
            _bodyCollider.Unregister();
            if (spriteAnimation != null)
            {
                spriteAnimation.Destroy();
                spriteAnimation = null;
            }
            if (frozenEmitter != null)
            {
                // Emission stops on every child emitter, and destruction of the object is delayed
                // by the longest particle lifetime among them, so particles already emitted can
                // finish.
                ParticleEmitter[] emitters = frozenEmitter.GetComponentsInChildren<ParticleEmitter>();
                float maxParticleLifetime = float.MinValue;
                for (int i = 0; i < emitters.Length; i++)
                {
                    emitters[i].emit = false;
                    maxParticleLifetime = Mathf.Max(maxParticleLifetime, emitters[i].maxEnergy);
                }
                Destroy(this.gameObject, maxParticleLifetime);
                frozenEmitter = null;
            }
            else
            {
                Destroy(this.gameObject);
            }
            Services.World.ActiveRoom.RemoveObject(this);
            isRemoved = true;
        }
    }
	
	public void OnCollision(RectCollider self, RectCollider other)
	{
		MeleeWeapon weapon = other.Tag as MeleeWeapon;		
		// Only a burning melee weapon breaks the ice; other weapons and other colliders are
		// ignored.
		if(weapon != null && weapon.IsBurning)
		{
			this.Shatter();
		}
	}

    public void Shatter()
    {
        Transform effect = Services.ParticleSystemManager.CreateParticleSystem("IceBreakSmall", transform);
        effect.transform.localPosition = new Vector3(0.5f, -0.48f);
        // The depth is computed from the effect's world position with y negated.
        Position2D.SetDepth(effect.transform, Position2D.GetDepth(new Vector2(effect.transform.position.x, -effect.transform.position.y)));
        freezeTimer = 0;
        Services.CameraEffects.Impact(IceWand.DestroyShakeStrength, IceWand.DestroyShakeNegation);
        Services.AudioManager.PlayOneShot(_iceBreakSound, transform.position);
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
	
    public void ExitTransitionBegin()
	{
	}
	public void ExitTransitionTick(float f)
	{
	}
	public void ExitTransitionEnd()
	{
        Remove(true);
	}
	
    #endregion
}
