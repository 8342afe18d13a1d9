/*
 * Runs an enemy that keeps moving in one of four directions. It changes direction every second or
 * whenever a move is blocked, and it plays a spinning loop sound attached to itself. A separate
 * attack collider hurts the player on contact and takes bomb damage. Freezing pauses movement,
 * removes the attack collider's Enemy tag and enlarges that collider; thawing reverses all of
 * this. Burning while frozen melts it, and touching a fire basin triggerer freezes it.
 */
using UnityEngine;
using System.Collections;
using Core;
using Utility = Core.Utility;
using Core.Collision;
using Core.Utility;
using Coroutines;

public class FlopFlop : Enemy
{

	/// <summary>
	/// Margin added to each side of the attack collider while frozen: a 1 x 1 collider becomes 1.6
	/// x 1.6 and its position shifts by (-0.3, -0.3).
	/// </summary>
	private const float extension = 0.3f;
	[SerializeField]
	private RectCollider _attackCollider;

	[SerializeField]
	private AudioSource[] _spinningSound;

	private Coroutines.ICoroutineID moveCoroutine;

	private Direction direction;
	private Vector2 originalSpriteLocalPosition;

	private SpriteAnimation sprite;
	private AudioSource loopSound;

	public override World.ObjectType Type { get { return World.ObjectType.FlopFlop; } }
	public override int UpdateOrder
	{
		get { return Constants.UpdateOrder.FlopFlop; }
	}

	public override int StartOrder
	{
		get { return Constants.StartupOrder.FlopFlop; }
	}

	public Vector2 Position
	{
		get { return Position2D.Position; }
		set { Position2D.Position = value; }
	}

	public override void CreateVisuals(Point tilePosition, World.Interfaces.IRoom owningRoom)
	{
		base.CreateVisuals(tilePosition, owningRoom);
		sprite = Services.AnimationManager.CreateAnimation("FlopFlop", transform);
		Set(Constants.FlopFlop, sprite.GameObject, false);
	}

	public override void Initialize()
	{
		base.Initialize();
		originalSpriteLocalPosition = sprite.GameObject.transform.localPosition;
	}

	public override void Cleanup()
	{
		base.Cleanup();
		sprite.Destroy();
		Destroy(loopSound);
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();

		_attackCollider.Register();
		_attackCollider.CollisionCallback += OnCollisionAttack;
		_attackCollider.Tag = Character;

		// The attack collider is registered, hooked and tagged before movement starts; OnDespawn
		// undoes these steps in the same sequence.
		moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());

		Character.BurnedCallback += OnBurned;
	}

	protected override void OnDespawn()
	{
		base.OnDespawn();

		_attackCollider.Tag = null;
		_attackCollider.CollisionCallback -= OnCollisionAttack;
		_attackCollider.Unregister();

		moveCoroutine.Stop();
		moveCoroutine = null;

		Character.BurnedCallback -= OnBurned;
	}

	public override void Stop()
	{
		base.Stop();
		sprite.Visible = false;

		moveCoroutine.Stop();
		moveCoroutine = null;
		if (loopSound != null)
		{
			loopSound.Pause();
		}
	}

	private IEnumerator Move()
	{
		sprite.Play(direction.ToString());
		// The loop sound is parented to the enemy so it follows it, and LateTick turns its
		// position into an audio position each frame.
		loopSound = Services.AudioManager.Play(_spinningSound, transform.position);
		loopSound.transform.parent = transform;
		loopSound.transform.localPosition = Vector3.zero;

		while (true)
		{
			// Frozen state is checked only between one-second runs; OnFreeze also pauses this
			// coroutine directly.
			if (IsFrozen)
			{
				yield return null;
				continue;
			}
			float counter = 0;
			float moveTime = 1; //1 seconds

			while (counter < moveTime)
			{
				// The candidates are the current direction and its two perpendiculars; reversing
				// is never chosen.
				Direction[] directions = new Direction[3];
				switch (direction)
				{
					case Direction.Up:
						directions[0] = Direction.Up;
						directions[1] = Direction.Right;
						directions[2] = Direction.Left;
						break;
					case Direction.Down:
						directions[0] = Direction.Down;
						directions[1] = Direction.Right;
						directions[2] = Direction.Left;
						break;
					case Direction.Right:
						directions[0] = Direction.Right;
						directions[1] = Direction.Up;
						directions[2] = Direction.Down;
						break;
					case Direction.Left:
						directions[0] = Direction.Left;
						directions[1] = Direction.Up;
						directions[2] = Direction.Down;
						break;
				}

				bool didTurn = false;

				counter += Time.fixedDeltaTime;
				// When the second is up, the Move call is skipped by short-circuiting. Otherwise a
				// failed Move means the enemy is blocked and must turn.
				if (counter > moveTime || !Character.Move(direction, Constants.FlopFlop.MoveSpeed))
				{
					counter = 0;

					// Gives a start of 0, 1 or 2, and the loop wraps around, so a start of 2 tries
					// candidates 2, 0, 1.
					int startIndex = Random.Range(0, int.MaxValue) % 3;

					for (int i = startIndex; i < startIndex + 3; i++)
					{

						int index = i;
						if (index >= 3) index -= 3;


						direction = directions[index];
						// Testing a direction with Move also moves the enemy, so a successful turn
						// has already taken a step.
						if (Character.Move(direction, Constants.FlopFlop.MoveSpeed))
						{
							didTurn = true;
							break;
						}
					}

					// When every candidate is blocked, it takes the first perpendicular and leaves
					// the inner loop; the next attempt comes after the outer yield.
					if (!didTurn)
					{
						direction = directions[1];
						break;
					}

					sprite.Play(direction.ToString());
				}

				yield return null;
			}

			yield return null;
		}
	}

	public override void LateTick()
	{
		base.LateTick();

		if (loopSound != null)
		{
			// Moves the loop sound each frame to the position AudioManager.ToAudioPosition returns
			// for its current position.
			loopSound.transform.position = AudioManager.ToAudioPosition(loopSound.transform.position);
		}
	}

	public override void OnTeleport()
	{
		base.OnTeleport();
	}

	protected override void OnFreeze()
	{
		base.OnFreeze();

		loopSound.Pause();
		moveCoroutine.Pause();
		// Without the Enemy tag, OnCollisionAttack skips player damage while frozen; the bomb
		// check still applies.
		_attackCollider.CollisionTags &= ~CollisionTags.Enemy;
		_attackCollider.Position -= new Vector2(extension, extension);
		_attackCollider.Width += (extension * 2);
		_attackCollider.Height += (extension * 2);

		sprite.Play("Frozen" + direction);
	}

	protected override void OnThaw()
	{
		base.OnThaw();

		if (moveCoroutine != null)
		{
			moveCoroutine.Resume();
		}

		// Reverses every change OnFreeze made to the attack collider; the coroutine resumes only
		// if it has not been stopped.
		_attackCollider.CollisionTags |= CollisionTags.Enemy;
		_attackCollider.Position += new Vector2(extension, extension);
		_attackCollider.Width -= (extension * 2);
		_attackCollider.Height -= (extension * 2);

		sprite.Play(direction.ToString());
		loopSound.Play();
	}

	protected override void OnFreezeShake(Vector2 vector)
	{
		base.OnFreezeShake(vector);

		sprite.GameObject.transform.localPosition = originalSpriteLocalPosition + vector;
	}

	private void OnCollisionAttack(RectCollider self, RectCollider other)
	{
		if ((self.CollisionTags & CollisionTags.Enemy) != 0 &&
			(other.CollisionTags & CollisionTags.Player) != 0)
		{
			// Contact damage and knockback use the Turnip constants and push the player away from
			// the attack collider's center.
			Vector2 forceVec = (other.Center - self.Center).normalized * Constants.Turnip.KnockBackForce;
			Services.Player.Character.TakeDamage(Constants.Turnip.Damage, forceVec, DamageType.Bump);
		}

		// Bomb damage pushes this enemy in the main direction from the bomb toward it.
		if ((other.CollisionTags & CollisionTags.Bomb) != 0)
		{
			Bomb b = other.transform.parent.GetComponent<Bomb>();
			if (b != null)
			{
				Direction d = Utility.Position.GeneralDirectionFromVector(self.Center - other.Center);
				Character.TakeDamage(Constants.Bomb.EnemyDamage, Utility.Position.GetVectorFromDirection(d) * Constants.Bomb.EnemyExplosionKnockBackForce, DamageType.Explosion);
			}
		}
	}

	protected override void OnBodyCollision(RectCollider self, RectCollider other)
	{
		// Does not call the base method; a bomb hit returns before the fire basin check.
		if ((other.CollisionTags & CollisionTags.Bomb) != 0)
		{
			Bomb b = other.transform.parent.GetComponent<Bomb>();
			if (b != null)
			{
				Direction d = Utility.Position.GeneralDirectionFromVector(self.Center - other.Center);
				Character.TakeDamage(Constants.Bomb.EnemyDamage, Utility.Position.GetVectorFromDirection(d) * Constants.Bomb.EnemyExplosionKnockBackForce, DamageType.Explosion);
			}
			return;
		}

		if ((other.CollisionTags & CollisionTags.FireBasinTriggerer) != CollisionTags.NoCollision)
		{
			Freeze();
		}
	}

	protected override void OnDeath()
	{
		base.OnDeath();

		moveCoroutine.Stop();
		loopSound.Stop();
	}

	protected override IEnumerator NormalDieEffect()
	{
		Character.ShadowSprite.Visible = false;
		sprite.Play("Death");
		// Moves the death sprite one unit further along z.
		sprite.GameObject.transform.localPosition = sprite.GameObject.transform.localPosition + new Vector3(0f, 0f, 1f);
		// The base effect and the sprite removal run at the same time, and this method returns
		// only when both are done.
		Coroutines.ICoroutineID removeSprite = Services.CoroutineManager.StartCoroutine(RemoveSprite(sprite));

		yield return base.NormalDieEffect();

		while (removeSprite.Active) yield return null;
	}

	private IEnumerator RemoveSprite(SpriteAnimation sprite)
	{
		while (!sprite.IsDone) yield return null;

		sprite.Visible = false;
		// After the death animation ends, the hidden sprite is moved to the dead enemies depth
		// layer.
		Position2D.SetDepth(sprite.GameObject.transform, Constants.DepthOrder.DeadEnemies);
	}

	protected override IEnumerator FlyDieEffect()
	{
		// Freezes the current animation frame during the fly effect.
		sprite.Paused = true;
		return base.FlyDieEffect();
	}

	protected override IEnumerator MeltDieEffect()
	{
		sprite.Visible = false;
		return base.MeltDieEffect();
	}

	private bool OnBurned()
	{
		// Returns true only when the burn melts a frozen enemy; an unfrozen enemy returns false.
		if (IsFrozen)
		{
			Melt();
			return true;
		}
		return false;
	}
}
