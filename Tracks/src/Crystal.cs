using System.Collections;
using Coroutines;
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;

/// <summary>
/// A crystal switch: a hit turns its trigger on for ActiveTime seconds, unless the group is solved
/// by then.
/// </summary>
public class Crystal : TileObject, ICrystal, ITriggerObject
{
	private ICoroutineID activeCoroutine;

	public override ObjectType Type { get { return ObjectType.TriggerCrystal; } }
	public ITrigger Trigger { get; set; }
	public float ActiveTime { get; set; }

	public Vector3 SparklePosition
	{
		get { return transform.position + new Vector3(0.5f, -0.5f, 0f); }
	}

	public override void EnterTransitionEnd()
	{
		base.EnterTransitionEnd();
		Trigger.Group.TriggerObjects.Add(this);
	}

	public override void PreExitBegin()
	{
		Trigger.Group.TriggerObjects.Remove(this);
		base.PreExitBegin();
		if (activeCoroutine != null)
		{
			activeCoroutine.Stop();
			activeCoroutine = null;
		}
	}

	protected override void Collided(RectCollider self, RectCollider other)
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
		Sprite.Play("Active");
		yield return Core.Utility.Coroutines.WaitForTime(ActiveTime);
		if (!Trigger.IsGroupActivated)
		{
			Trigger.Deactivate();
			Sprite.Play("Idle");
		}
		activeCoroutine = null;
	}
}
