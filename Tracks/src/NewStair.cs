using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;

/// <summary>
/// A stair's component: the player stepping on it changes the room through its stair. The stair
/// of the castle boss's room, while he stands, registers itself as his stair, hidden until he
/// throws it in and then activates it.
/// </summary>
public class NewStair : TileObject, IStair
{
	private Vector2 tileCenter;

	public override ObjectType Type { get { return ObjectType.Stair; } }
	public ITransportationObject Me { get; set; }
	public ITransportationObject LinkedStair { get; set; }
	public bool GoingUp { get; set; }

	/// <summary>
	/// The player walks in over the stair's tile and comes out beside it by the exit offset.
	/// </summary>
	public Vector2 PlayerTransitionPosition { get { return tileCenter; } }
	public Vector2 PlayerPosition
	{
		get { return tileCenter + (GoingUp ? Constants.Stair.StairUpExitOffset : Constants.Stair.StairDownExitOffset); }
	}

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		tileCenter = Core.Utility.Position.ToWorldPosition(tilePosition) + new Vector2(0.5f, 0.5f);
		base.CreateVisuals(tilePosition, owningRoom);
		if (HoldForCastleBoss(owningRoom))
		{
			MechaItan.Stairs = this;
		}
	}

	protected override void Play(SpriteAnimation sprite)
	{
		sprite.Play(GoingUp ? "Up" : "Down");
	}

	protected override void Collided(RectCollider self, RectCollider other)
	{
		if ((other.CollisionTags & CollisionTags.Player) != 0 && !Services.World.TransitionActive)
		{
			Services.World.ChangeRoom(Me);
		}
	}
}
