using Core;
using UnityEngine;

/// <summary>
/// A dumbbell thrown by the fishbunjin. It bounces off the edges of the arena's bounds; the homing
/// kind turns toward the player as it flies.
/// </summary>
public class FishbunjinDumbbell : Projectile
{
	[SerializeField] private bool _homing;

	private Bounds bounds;

	protected override Core.ConstantTypes.Projectile Data { get { return Constants.FishbunjinDumbbell; } }
	protected override int Damage { get { return Constants.FishbunjinDumbbell.Damage; } }

	public void SetBounds(Bounds bounds)
	{
		this.bounds = bounds;
	}

	public void KillBell()
	{
		Remove();
	}

	protected override void Move()
	{
		if (_homing)
		{
			velocity = (Services.Player.Character.Center - position).normalized * Data.Speed;
		}
		base.Move();
		if (position.x < bounds.min.x || position.x > bounds.max.x)
		{
			velocity.x = -velocity.x;
		}
		if (position.y < bounds.min.y || position.y > bounds.max.y)
		{
			velocity.y = -velocity.y;
		}
	}
}
