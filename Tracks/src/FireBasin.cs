/*
 * Lights a basin when a burning melee weapon touches it, and it then stays lit. On room entry it
 * relights at once if its trigger's group was already activated. Between the end of the enter
 * transition and the start of the exit, the collider is registered and the basin sits in its
 * group's trigger objects. A new lighting also activates the trigger, if one is set.
 */
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A fire basin: a trigger that a burning weapon lights. Once lit it stays lit and keeps its
/// trigger on; a basin the boss throws has no trigger.
/// </summary>
public class FireBasin : PrefabListItem, ITriggerObject
{
	[SerializeField] private RectCollider _triggerCollider;

	private SpriteAnimation sprite;

	public override ObjectType Type { get { return ObjectType.TriggerFireBasin; } }
	public Transform Transform { get { return transform; } }
	public ITrigger Trigger { get; set; }
	public bool SpawnedByBoss { get; set; }
	public SpriteAnimation Sprite { get { return sprite; } }
	public bool IsBurning { get; private set; }

	public Vector3 SparklePosition
	{
		get { return transform.position + new Vector3(0.5f, -0.5f, 0f); }
	}

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPosition(transform, tilePosition, Constants.DepthOrder.Trigger);
		sprite = Services.AnimationManager.CreateAnimation("FireBasin", transform);
		sprite.Play("Extinguished");
		// The tag lets whatever collides with this collider find the basin.
		_triggerCollider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	public void EnterTransitionBegin()
	{
		// A basin of a group solved before is lit again on entry.
		if (Trigger != null && Trigger.IsGroupActivated)
		{
			Light();
		}
	}

	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		// The += here and the -= in PreExitBegin must stay paired, or Collided would run more than
		// once per hit.
		_triggerCollider.CollisionCallback += Collided;
		_triggerCollider.Register();
		if (Trigger != null)
		{
			Trigger.Group.TriggerObjects.Add(this);
		}
	}

	public void PreExitBegin()
	{
		if (Trigger != null)
		{
			Trigger.Group.TriggerObjects.Remove(this);
		}
		_triggerCollider.CollisionCallback -= Collided;
		_triggerCollider.Unregister();
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }

	private void Collided(RectCollider self, RectCollider other)
	{
		MeleeWeapon weapon = other.Tag as MeleeWeapon;
		// The IsBurning check means a lit basin ignores further burning hits, so the trigger is
		// activated once.
		if (!IsBurning && weapon != null && weapon.IsBurning)
		{
			Light();
			if (Trigger != null)
			{
				Trigger.Activate();
			}
		}
	}

	private void Light()
	{
		IsBurning = true;
		// The sprite is created in CreateVisuals, so that must run before any call to Light.
		sprite.Play("Burning");
	}
}
