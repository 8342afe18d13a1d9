using System.Collections;
using Coroutines;
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A crystal switch: a hit turns its trigger on for ActiveTime seconds, unless the group is solved
/// by then.
/// </summary>
public class Crystal : PrefabListItem, ICrystal, ITriggerObject
{
	[SerializeField] private RectCollider _collider;

	private SpriteAnimation sprite;
	private ICoroutineID activeCoroutine;

	public override ObjectType Type { get { return ObjectType.TriggerCrystal; } }
	public Transform Transform { get { return transform; } }
	public ITrigger Trigger { get; set; }
	public float ActiveTime { get; set; }

	public Vector3 SparklePosition
	{
		get { return transform.position + new Vector3(0.5f, -0.5f, 0f); }
	}

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		sprite = Services.AnimationManager.CreateAnimation("Crystal", transform);
		sprite.Play("Idle");
		_collider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		_collider.CollisionCallback += Collided;
		_collider.Register();
		Trigger.Group.TriggerObjects.Add(this);
	}

	public void PreExitBegin()
	{
		Trigger.Group.TriggerObjects.Remove(this);
		_collider.CollisionCallback -= Collided;
		_collider.Unregister();
		if (activeCoroutine != null)
		{
			activeCoroutine.Stop();
			activeCoroutine = null;
		}
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }

	private void Collided(RectCollider self, RectCollider other)
	{
		if (other.Tag is MeleeWeapon)
		{
			Activate(other.Tag);
		}
	}

	/// <summary>
	/// Ignored while the crystal is already on.
	/// </summary>
	public void Activate(object activator)
	{
		if (activeCoroutine == null)
		{
			activeCoroutine = Services.CoroutineManager.StartCoroutine(Active());
		}
	}

	private IEnumerator Active()
	{
		Trigger.Activate();
		sprite.Play("Active");
		yield return Core.Utility.Coroutines.WaitForTime(ActiveTime);
		if (!Trigger.IsGroupActivated)
		{
			Trigger.Deactivate();
			sprite.Play("Idle");
		}
		activeCoroutine = null;
	}
}
