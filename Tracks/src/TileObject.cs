using Core;
using Core.Collision;
using UnityEngine;
using World.Interfaces;
using World.Settings;

/// <summary>
/// The base of the plain tile objects (statues, trees, mirrors, walls, decorations, sand, spikes,
/// animated tiles, chests, stairs, crystals, signs): one sprite from the animation group named after the
/// class, and a collider that stands while the room is entered, colliding as its tags say and
/// telling Collided what it meets. One the castle boss holds stands only once he throws it in.
/// </summary>
public abstract class TileObject : PrefabListItem, IRoomObject
{
	[SerializeField] private RectCollider _collider;

	private SpriteAnimation sprite;
	private bool heldByCastleBoss;

	public Transform Transform { get { return transform; } }
	public SpriteAnimation Sprite { get { return sprite; } }
	public RectCollider Collider { get { return _collider; } }

	public virtual void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		sprite = Services.AnimationManager.CreateAnimation(GetType().Name, transform);
		Play(sprite);
		_collider.Tag = this;
	}

	/// <summary>
	/// Shows the tile's look; plain tiles play their "Idle" animation.
	/// </summary>
	protected virtual void Play(SpriteAnimation sprite)
	{
		sprite.Play("Idle");
	}

	public virtual void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	/// <summary>
	/// In the castle boss's room, while he stands, the object is his to throw in: hidden, and its
	/// collider left out until Activate.
	/// </summary>
	protected bool HoldForCastleBoss(IRoom owningRoom)
	{
		heldByCastleBoss = owningRoom.Transform.GetComponentInChildren<MechaItan>() != null && !Profile.ActiveProfile.DefeatedCastleBoss.Value;
		if (heldByCastleBoss)
		{
			sprite.GameObject.SetActiveRecursively(false);
		}
		return heldByCastleBoss;
	}

	/// <summary>
	/// Makes one the castle boss has thrown in stand.
	/// </summary>
	public void Activate()
	{
		heldByCastleBoss = false;
		EnterTransitionEnd();
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }

	public virtual void EnterTransitionEnd()
	{
		if (heldByCastleBoss)
		{
			return;
		}
		_collider.CollisionCallback += Collided;
		_collider.Register();
	}

	public virtual void PreExitBegin()
	{
		_collider.CollisionCallback -= Collided;
		_collider.Unregister();
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }

	protected virtual void Collided(RectCollider self, RectCollider other) { }
}
