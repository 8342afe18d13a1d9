/*
 * Places the trigger on its tile and listens for collisions only while its room is active, from
 * the end of the enter transition to the start of the pre-exit. When the player touches it, it
 * passes its numeric id to the cutscene manager, which skips cutscenes already watched or started.
 */
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A cutscene trigger: the player stepping on its tile starts its cutscene, which the cutscene
/// manager plays once.
/// </summary>
public class CutTrigger : PrefabListItem, ICutTrigger
{
	[SerializeField] private RectCollider _collider;

	public override ObjectType Type { get { return ObjectType.CutTrigger; } }
	public Transform Transform { get { return transform; } }
	public string CutsceneID { get; set; }

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		// Tagging the collider lets colliders that touch it find this trigger.
		_collider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom) { }
	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		// Subscribing here and unsubscribing in PreExitBegin keeps one handler per visit and the
		// trigger inert during transitions.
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
		// Repeated touches each call Trigger; the manager drops the repeats.
		if ((other.CollisionTags & CollisionTags.Player) != 0)
		{
			// CutsceneID must hold an integer, or int.Parse throws.
			Services.CutsceneManager.Trigger(int.Parse(CutsceneID));
		}
	}
}
