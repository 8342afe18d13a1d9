using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A gate: solid and closed while its trigger group is not all on, open while it is. It opens and
/// closes with the group's events, and counts as a portal of its group for the sparkles.
/// </summary>
public class Gate : PrefabListItem, IGate
{
	/// <summary>
	/// The solid gate, registered while it is closed.
	/// </summary>
	[SerializeField] private RectCollider _collider;

	private SpriteAnimation sprite;

	public override ObjectType Type { get { return ObjectType.Gate; } }
	public Transform Transform { get { return transform; } }
	public ITriggerGroup TriggerGroup { get; set; }
	public DoorType DoorType { get; set; }

	public virtual void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		sprite = Services.AnimationManager.CreateAnimation("Gate", transform);
		_collider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	public void EnterTransitionBegin()
	{
		if (TriggerGroup.IsAllTriggersOn)
		{
			Open(TriggerGroup);
		}
		else
		{
			Close(TriggerGroup);
		}
		TriggerGroup.AllTriggersActivated += Open;
		TriggerGroup.AllTriggersDeactivated += Close;
	}

	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		TriggerGroup.PortalObjects.Add(gameObject);
	}

	public void PreExitBegin()
	{
		TriggerGroup.AllTriggersActivated -= Open;
		TriggerGroup.AllTriggersDeactivated -= Close;
		TriggerGroup.PortalObjects.Remove(gameObject);
		_collider.Unregister();
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }

	private void Open(ITriggerGroup group)
	{
		_collider.Unregister();
		sprite.Play("Open");
	}

	private void Close(ITriggerGroup group)
	{
		_collider.Register();
		sprite.Play("Closed");
	}
}
