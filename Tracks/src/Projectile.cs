using Core.Collision;
using UnityEngine;

/// <summary>
/// The game side of a projectile: Fire sends it from a position (game 2D space, y down) along a
/// direction at its data's Speed a second. It hurts the player it touches, and is removed on its
/// first collision or when its LiveTime is over.
/// </summary>
public abstract class Projectile : MonoBehaviour
{
	[SerializeField] private RectCollider _collider;

	protected Vector2 position;
	protected Vector2 velocity;
	private float life;
	private bool flying;

	protected abstract Core.ConstantTypes.Projectile Data { get; }
	protected virtual int Damage { get { return 1; } }

	public void Fire(Vector2 direction, Vector2 position)
	{
		this.position = position;
		velocity = direction.normalized * Data.Speed;
		flying = true;
		Position2D.Set2DPositionAutoDepth(transform, position);
		_collider.Tag = this;
		_collider.CollisionCallback += Collided;
		_collider.Register();
	}

	void Update()
	{
		if (!flying)
		{
			return;
		}
		Move();
		Position2D.Set2DPositionAutoDepth(transform, position);
		if ((life += Time.deltaTime) >= Data.LiveTime)
		{
			Remove();
		}
	}

	protected virtual void Move()
	{
		position += velocity * Time.deltaTime;
	}

	protected virtual void Collided(RectCollider self, RectCollider other)
	{
		if ((other.CollisionTags & CollisionTags.Player) != 0)
		{
			Services.Player.Character.TakeDamage(Damage, velocity.normalized, DamageType.Misc);
		}
		Remove();
	}

	protected void Remove()
	{
		flying = false;
		_collider.Unregister();
		Destroy(gameObject);
	}
}
