using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A door's component, also the base of zone doors, warps and teleport destinations. While its
/// trigger group is not all on (trigger-locked, monster-locked, bombable and always-locked doors)
/// it is locked and solid; an open door that the player walks into changes the room through it.
/// A teleport destination is only arrived at.
/// </summary>
public class Door : PrefabListItem, IDoor
{
	/// <summary>
	/// Touched by the player to go through.
	/// </summary>
	[SerializeField] private RectCollider _collider;
	/// <summary>
	/// The solid bars, registered while the door is locked.
	/// </summary>
	[SerializeField] private RectCollider _lockCollider;

	private SpriteAnimation sprite;
	private Vector2 tileCenter;

	public override ObjectType Type { get { return ObjectType.Door; } }
	public Transform Transform { get { return transform; } }
	public ITransportationObject Me { get; set; }
	public ITransportationObject LinkedDoor { get; set; }
	public DoorType DoorType { get; set; }
	public Direction Direction { get; set; }
	public ITriggerGroup TriggerGroup { get; set; }
	public string TargetZone { get; set; }
	public bool IsSolid { get; set; }
	public bool IsAutoSolid { get; set; }
	public int WarpID { get; set; }

	public bool IsLocked
	{
		get { return TriggerGroup != null && !TriggerGroup.IsAllTriggersOn; }
	}

	/// <summary>
	/// The player leaves over the door's tile and arrives one tile inside the room from it.
	/// </summary>
	public Vector2 PlayerTransitionPosition { get { return tileCenter; } }
	public Vector2 PlayerPosition
	{
		get { return tileCenter - Core.Utility.Position.GetVectorFromDirection(Direction); }
	}

	protected virtual string AnimationGroup { get { return "Door"; } }

	public virtual void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		tileCenter = Core.Utility.Position.ToWorldPosition(tilePosition) + new Vector2(0.5f, 0.5f);
		sprite = Services.AnimationManager.CreateAnimation(AnimationGroup, transform);
		_collider.Tag = this;
		_lockCollider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	/// <summary>
	/// An explosion of the bomb's explosion size, centred on the given position, reaches the door
	/// when it overlaps the door's tile.
	/// </summary>
	public bool IsInExplosion(Vector2 center)
	{
		return Mathf.Abs(tileCenter.x - center.x) < (Constants.Bomb.ExplosionSizeX + 1f) / 2f
			&& Mathf.Abs(tileCenter.y - center.y) < (Constants.Bomb.ExplosionSizeY + 1f) / 2f;
	}

	public void EnterTransitionBegin()
	{
		if (IsLocked)
		{
			Lock(TriggerGroup);
		}
		else
		{
			sprite.Play("Open");
		}
		if (TriggerGroup != null)
		{
			TriggerGroup.AllTriggersActivated += Unlock;
			TriggerGroup.AllTriggersDeactivated += Lock;
		}
	}

	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		if (TriggerGroup != null)
		{
			TriggerGroup.PortalObjects.Add(gameObject);
		}
		if (DoorType != DoorType.TeleportDestination)
		{
			_collider.CollisionCallback += Collided;
			_collider.Register();
		}
	}

	public void PreExitBegin()
	{
		if (TriggerGroup != null)
		{
			TriggerGroup.AllTriggersActivated -= Unlock;
			TriggerGroup.AllTriggersDeactivated -= Lock;
			TriggerGroup.PortalObjects.Remove(gameObject);
		}
		_collider.CollisionCallback -= Collided;
		_collider.Unregister();
		_lockCollider.Unregister();
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }

	private void Lock(ITriggerGroup group)
	{
		sprite.Play(DoorType.ToString());
		_lockCollider.Register();
	}

	/// <summary>
	/// A blown-open bombable door stays open in the profile under its own group; other groups are
	/// kept by the room.
	/// </summary>
	private void Unlock(ITriggerGroup group)
	{
		_lockCollider.Unregister();
		sprite.Play("Open");
		if (DoorType == DoorType.Bombable)
		{
			Profile.ActiveProfile.UnlockTriggerInCurrentRoom(group.GroupID);
		}
	}

	private void Collided(RectCollider self, RectCollider other)
	{
		if ((other.CollisionTags & CollisionTags.Player) != 0 && !IsLocked && !Services.World.TransitionActive)
		{
			if (DoorType == DoorType.Warp)
			{
				Profile.ActiveProfile.ActivateWarp(WarpID);
				Profile.ActiveProfile.UsedWarp = new Profile.Progress(true);
			}
			Services.World.ChangeRoom(Me);
		}
	}
}
