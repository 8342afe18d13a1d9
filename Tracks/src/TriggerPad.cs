using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A pressure pad: its trigger is on while the player, a block or an enemy stands on it. Once its
/// group is solved the pad keeps it on, unless the group opens gates: then stepping off a pad
/// resets the group and the gates close.
/// </summary>
public class TriggerPad : PrefabListItem, IUpdatable, ITriggerObject
{
	/// <summary>
	/// The pad's tile, touched by whatever presses it.
	/// </summary>
	[SerializeField] private RectCollider _collider;

	private SpriteAnimation sprite;
	private bool pressed;
	private bool pressedThisFrame;
	private bool canChangeTriggerStatus;

	public override ObjectType Type { get { return ObjectType.TriggerPad; } }
	public Transform Transform { get { return transform; } }
	public ITrigger Trigger { get; set; }
	public int UpdateOrder { get { return Constants.UpdateOrder.Trigger; } }
	public int StartOrder { get { return Constants.StartupOrder.Trigger; } }

	public Vector3 SparklePosition
	{
		get { return transform.position + new Vector3(0.5f, -0.5f, 0f); }
	}

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPosition(transform, tilePosition, Constants.DepthOrder.Trigger);
		sprite = Services.AnimationManager.CreateAnimation("TriggerPad", transform);
		sprite.Play("Up");
		_collider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	public void Initialize() { }
	public void Cleanup() { }
	public void Tick() { }

	/// <summary>
	/// Runs after this frame's collisions: the pad goes down or up when what stands on it changed.
	/// </summary>
	public void LateTick()
	{
		if (pressedThisFrame && !pressed)
		{
			Press();
		}
		else if (!pressedThisFrame && pressed)
		{
			Release();
		}
		pressedThisFrame = false;
	}

	private void Collided(RectCollider self, RectCollider other)
	{
		pressedThisFrame = true;
	}

	private void Press()
	{
		pressed = true;
		sprite.Play("Down");
		if (canChangeTriggerStatus)
		{
			Trigger.Activate();
		}
	}

	private void Release()
	{
		pressed = false;
		sprite.Play("Up");
		if (canChangeTriggerStatus)
		{
			Trigger.Deactivate();
			if (Trigger.HaveLinkedGates && Trigger.IsGroupActivated)
			{
				((World.Implementations.TriggerGroup)Trigger.Group).Reset();
			}
		}
	}

	/// <summary>
	/// A solved group without gates stays solved: its pads stay down and keep their triggers.
	/// </summary>
	public void EnterTransitionBegin()
	{
		if (Trigger.IsGroupActivated && !Trigger.HaveLinkedGates)
		{
			canChangeTriggerStatus = false;
			sprite.Play("Down");
		}
		else
		{
			canChangeTriggerStatus = true;
			Trigger.Deactivate();
			Trigger.Group.AllTriggersActivated += Lock;
			Trigger.Group.AllTriggersDeactivated += Reset;
		}
	}

	private void Lock(ITriggerGroup group)
	{
		canChangeTriggerStatus = Trigger.HaveLinkedGates;
	}

	/// <summary>
	/// Lifts the pad, so that what still stands on it presses it again next frame.
	/// </summary>
	private void Reset(ITriggerGroup group)
	{
		pressed = false;
		sprite.Play("Up");
		Trigger.Deactivate();
	}

	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		_collider.CollisionCallback += Collided;
		_collider.Register();
		UpdateManager.Add(this);
		Trigger.Group.TriggerObjects.Add(this);
	}

	/// <summary>
	/// Leaving the room lifts nothing: the group stays as it was left.
	/// </summary>
	public void PreExitBegin()
	{
		pressed = pressedThisFrame = false;
		Trigger.Group.TriggerObjects.Remove(this);
		_collider.CollisionCallback -= Collided;
		_collider.Unregister();
		UpdateManager.Remove(this);
		Trigger.Group.AllTriggersActivated -= Lock;
		Trigger.Group.AllTriggersDeactivated -= Reset;
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }
}
