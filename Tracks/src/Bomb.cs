using System.Collections;
using Coroutines;
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A bomb that is pushed like a block. A burning weapon lights it for FuseTime, another explosion
/// for ChainReactionDelayTime; then its explosion collider (a child, so enemies find the bomb on
/// its parent) stands for one frame, hurts the player in it and blows open the room's bombable
/// doors it reaches.
/// </summary>
[RequireComponent(typeof(Position2D))]
public class Bomb : PrefabListItem, IRoomObject
{
	[SerializeField] private RectCollider _collider;
	[SerializeField] private RectCollider _explosionCollider;
	[SerializeField] private Pushable _pushable;

	private SpriteAnimation sprite;
	private ICoroutineID fuseCoroutine;
	private Position2D position2D;

	public override ObjectType Type { get { return ObjectType.Bomb; } }
	public Transform Transform { get { return transform; } }
	public SpriteAnimation Sprite { get { return sprite; } }
	public bool SpawnedByBoss { get; set; }
	/// <summary>
	/// Claimed by the one pancake that eats it.
	/// </summary>
	public bool IsTaggedAsEaten { get; set; }
	public bool IsDestroying { get; private set; }

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		position2D = GetComponent<Position2D>();
		position2D.AutoDepth = true;
		position2D.TilePosition = tilePosition;
		sprite = Services.AnimationManager.CreateAnimation("Bomb", transform);
		sprite.Play("Idle");
		_collider.Tag = this;
		_explosionCollider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		Despawn();
		sprite.Destroy();
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		_pushable.MovedCallback += OnMoved;
		_pushable.Activate(Core.Utility.Position.ToTilePosition(_collider.Center), Constants.Bomb);
		_collider.CollisionCallback += Collided;
		_collider.Register();
	}

	/// <summary>
	/// A lit bomb goes out with the room.
	/// </summary>
	public void PreExitBegin()
	{
		if (fuseCoroutine != null)
		{
			fuseCoroutine.Stop();
			fuseCoroutine = null;
		}
		Despawn();
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }

	private void Despawn()
	{
		_pushable.MovedCallback -= OnMoved;
		_pushable.Deactivate();
		_collider.CollisionCallback -= Collided;
		_collider.Unregister();
		// One a boss threw leaves with its blast or its eating, as the boss's count of them expects.
		if (SpawnedByBoss)
		{
			Destroy(gameObject, 2f);
		}
	}

	private void OnMoved(Vector2 movement)
	{
		position2D.Position += movement;
	}

	private void Collided(RectCollider self, RectCollider other)
	{
		MeleeWeapon weapon = other.Tag as MeleeWeapon;
		if (weapon != null && weapon.IsBurning)
		{
			Light();
		}
		else if ((other.CollisionTags & CollisionTags.Bomb) != 0)
		{
			Light(Constants.Bomb.ChainReactionDelayTime);
		}
	}

	public void Light()
	{
		Light(Constants.Bomb.FuseTime);
	}

	/// <summary>
	/// Starts the fuse of the given seconds; a lit bomb is not lit again.
	/// </summary>
	private void Light(float fuseTime)
	{
		if (fuseCoroutine == null && !IsDestroying)
		{
			fuseCoroutine = Services.CoroutineManager.StartCoroutine(Fuse(fuseTime));
		}
	}

	private IEnumerator Fuse(float fuseTime)
	{
		sprite.Play("Lit");
		yield return Core.Utility.Coroutines.WaitForTime(fuseTime);
		IsDestroying = true;
		Despawn();
		sprite.Visible = false;

		Transform particles = Services.ParticleSystemManager.CreateParticleSystem("Explosion", transform);
		Destroy(particles.gameObject, 2f);
		Services.CameraEffects.Impact(Constants.Bomb.ExplosionShakeStrength, Constants.Bomb.ExplosionShakeNegation);

		// The explosion is centred on the bomb's tile.
		_explosionCollider.Width = Constants.Bomb.ExplosionSizeX;
		_explosionCollider.Height = Constants.Bomb.ExplosionSizeY;
		_explosionCollider.Position = _collider.Center - new Vector2(_explosionCollider.Width, _explosionCollider.Height) * 0.5f;
		_explosionCollider.CollisionCallback += Exploded;
		_explosionCollider.Register();
		((Room)Services.World.ActiveRoom).CheckBombables(_collider.Center);
		yield return null;
		_explosionCollider.Unregister();
		_explosionCollider.CollisionCallback -= Exploded;
		fuseCoroutine = null;
	}

	private void Exploded(RectCollider self, RectCollider other)
	{
		if ((other.CollisionTags & CollisionTags.Player) != 0)
		{
			Vector2 force = (other.Center - self.Center).normalized * Constants.Bomb.IttleExplosionKnockBackForce;
			Services.Player.Character.TakeDamage(Constants.Bomb.IttleDamage, force, DamageType.Explosion);
		}
	}

	/// <summary>
	/// Taken by a pancake: gone without exploding.
	/// </summary>
	public void Eaten()
	{
		PreExitBegin();
		IsDestroying = true;
		sprite.Visible = false;
	}

	/// <summary>
	/// The boss takes its bombs away at a phase change: the fuse is put out.
	/// </summary>
	public void BossDeactivate()
	{
		fuseCoroutine.Stop();
		fuseCoroutine = null;
	}
}
