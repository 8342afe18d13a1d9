using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;

/// <summary>
/// A fishbun the bosses drop in: it walks straight at the player and hurts on contact.
/// </summary>
public class Fishbun : Enemy
{
	private SpriteAnimation sprite;
	private Direction walkDirection = Direction.None;

	public override ObjectType Type { get { return ObjectType.Fishbun; } }
	public override SpriteAnimation Sprite { get { return sprite; } }

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		base.CreateVisuals(tilePosition, owningRoom);
		sprite = Services.AnimationManager.CreateAnimation("Fishbun", transform);
		Set(Constants.Fishbun, sprite.GameObject);
	}

	public override void Cleanup()
	{
		base.Cleanup();
		sprite.Destroy();
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		ChasePlayer(Walk);
	}

	/// <summary>
	/// Plays "Walk" and the direction, e.g. "WalkRight", when the direction changes.
	/// </summary>
	private void Walk(Direction direction)
	{
		if (walkDirection != direction)
		{
			walkDirection = direction;
			sprite.Play("Walk" + (direction == Direction.Left ? "Left" : direction == Direction.Up ? "Up" : direction == Direction.Down ? "Down" : "Right"));
		}
	}

	public override void Stop()
	{
		base.Stop();
		sprite.Visible = false;
	}

	protected override void OnBodyCollision(RectCollider self, RectCollider other)
	{
		base.OnBodyCollision(self, other);
		BumpPlayer(self, other);
	}
}
