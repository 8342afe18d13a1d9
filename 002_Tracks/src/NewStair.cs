using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A stair's component: the player stepping on it changes the room through its stair. It
/// registers itself as the castle boss's stair, which the boss throws in and then activates.
/// </summary>
public class NewStair : PrefabListItem, IStair
{
	[SerializeField] private RectCollider _collider;

	private SpriteAnimation sprite;
	private Vector2 tileCenter;

	public override ObjectType Type { get { return ObjectType.Stair; } }
	public Transform Transform { get { return transform; } }
	public ITransportationObject Me { get; set; }
	public ITransportationObject LinkedStair { get; set; }
	public bool GoingUp { get; set; }
	public SpriteAnimation Sprite { get { return sprite; } }

	/// <summary>
	/// The player walks in over the stair's tile and comes out beside it by the exit offset.
	/// </summary>
	public Vector2 PlayerTransitionPosition { get { return tileCenter; } }
	public Vector2 PlayerPosition
	{
		get { return tileCenter + (GoingUp ? Constants.Stair.StairUpExitOffset : Constants.Stair.StairDownExitOffset); }
	}

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		tileCenter = Core.Utility.Position.ToWorldPosition(tilePosition) + new Vector2(0.5f, 0.5f);
		sprite = Services.AnimationManager.CreateAnimation("Stair", transform);
		sprite.Play(GoingUp ? "Up" : "Down");
		_collider.Tag = this;
		MechaItan.Stairs = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	/// <summary>
	/// Makes a thrown-in stair usable.
	/// </summary>
	public void Activate()
	{
		EnterTransitionEnd();
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		_collider.CollisionCallback += Collided;
		_collider.Register();
	}

	public void PreExitBegin()
	{
		_collider.CollisionCallback -= Collided;
		_collider.Unregister();
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }

	private void Collided(RectCollider self, RectCollider other)
	{
		if ((other.CollisionTags & CollisionTags.Player) != 0 && !Services.World.TransitionActive)
		{
			Services.World.ChangeRoom(Me);
		}
	}
}
