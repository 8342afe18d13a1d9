/*
 * Builds a static block in a room: CreateVisuals places it by tile and creates its sprite, the
 * transition hooks switch its collider on and off, and DestroyVisuals tears both down.
 * CreateVisuals must run before DestroyVisuals, which uses the sprite it creates.
 */
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A solid tile-sized block. Its collider stands once the enter transition has ended.
/// </summary>
[RequireComponent(typeof(Position2D))]
public class Block : PrefabListItem, IRoomObject
{
	[SerializeField] private RectCollider _collider;

	private SpriteAnimation sprite;

	public override ObjectType Type { get { return ObjectType.Block; } }
	public Transform Transform { get { return transform; } }

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D position2D = GetComponent<Position2D>();
		// With auto depth the block sorts by its y among other objects, like the depth constants
		// expect.
		position2D.AutoDepth = true;
		position2D.TilePosition = tilePosition;
		sprite = Services.AnimationManager.CreateAnimation("Blocks", transform);
		sprite.Play("Block");
		// Tagging the collider with this block lets whatever it collides with tell what it hit.
		_collider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		_collider.Unregister();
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
