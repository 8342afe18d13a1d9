using Core;
using Core.Collision;
using UnityEngine;
using World.Interfaces;
using World.Settings;

/// <summary>
/// The base of the plain tile objects (statues, trees, mirrors, walls, decorations, sand, spikes,
/// animated tiles): one sprite from the animation group named after the class, and a collider
/// that stands while the room is entered, colliding as its tags say.
/// </summary>
public abstract class TileObject : PrefabListItem, IRoomObject
{
	[SerializeField] private RectCollider _collider;

	private SpriteAnimation sprite;

	public Transform Transform { get { return transform; } }

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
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

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		_collider.Register();
	}

	public void PreExitBegin()
	{
		_collider.Unregister();
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }
}
