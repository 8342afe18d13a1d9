/*
 * Runs a pancake enemy that random-walks one tile at a time and eats bombs on neighbouring tiles.
 * OnSpawn registers the _reserver collider and starts the Move coroutine. At the end of each step,
 * Move snaps to the tile it was heading for and checks the four neighbours for a bomb. It then
 * picks a free direction and glides there over numSteps frames. Freeze and teleport callbacks
 * reach the coroutine through the shared hasBeenFrozen and teleported flags, and OnFreeze also
 * pauses it. CreateVisuals must run before Initialize, which records the sprite's rest position
 * for the freeze shake.
 */
using Coroutines;
using Core;
using Core.Collision;
using Core.ConstantTypes;
using Core.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using World;
using World.Interfaces;

public class Pancake : Enemy
{
	/// <summary>
	/// Second collider, tagged with the Character, that Move keeps on the destination tile
	/// (newPosition) during each step; it is registered on spawn and unregistered on despawn.
	/// </summary>
	[SerializeField] private RectCollider _reserver;

	[SerializeField] private AudioSource[] _eatBombSounds;
	[SerializeField] private AudioSource[] _moveSounds;

	private ICoroutineID moveCoroutine;
	private Direction direction;

	/// <summary>
	/// Passed to CanColliderBeHere during the bomb check; the code reads the bomb from index 0 and
	/// clears the list once the check is over.
	/// </summary>
	private List<RectCollider> bombs = new List<RectCollider>(1);
	/// <summary>
	/// Set by OnTeleport and consumed by Move on its next frame.
	/// </summary>
	private bool teleported;

	private Vector2 originalSpriteLocalPosition;
	private SpriteAnimation sprite;

	/// <summary>
	/// Set by OnFreeze and cleared by Move, which uses it to drop an eating animation that a freeze
	/// interrupted.
	/// </summary>
	private bool hasBeenFrozen;

	public override ObjectType Type => ObjectType.Pancake;

	public override int UpdateOrder => Constants.UpdateOrder.Turnip;
	public override int StartOrder => Constants.StartupOrder.Turnip;

	public Vector2 Position {
		get => Position2D.Position;
		set {
			Position2D.Position = value;
		}
	}

	public override SpriteAnimation Sprite => this.sprite;


	#region Lifecycle

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom) {
		base.CreateVisuals(tilePosition, owningRoom);

		sprite = Services.AnimationManager.CreateAnimation("Pancake", this.transform);

		Set(Constants.Pancake, sprite.GameObject, isVisible: true);

		sprite.Play("Move");
	}

	public override void Initialize() {
		base.Initialize();
		// Taken after base.Initialize, and needs the sprite from CreateVisuals; OnFreezeShake
		// offsets from this rest position so repeated shakes do not drift.
		this.originalSpriteLocalPosition = this.sprite.GameObject.transform.localPosition;
	}

	public override void Cleanup() {
		base.Cleanup();
		this.sprite.Destroy();
	}

	protected override void OnSpawn() {
		base.OnSpawn();

		_reserver.Register();
		_reserver.Tag = this.Character;

		this.moveCoroutine = Services.CoroutineManager.StartCoroutine(this.Move());

		this.Character.BurnedCallback += OnBurned;

		this.sprite.Play("Move");
	}

	protected override void OnDespawn() {
		base.OnDespawn();

		_reserver.Tag = null;
		_reserver.Unregister();
		this.moveCoroutine.Stop();
		this.moveCoroutine = null;
		this.Character.BurnedCallback -= OnBurned;
	}

	public override void Stop() {
		base.Stop();
		this.sprite.Visible = false;
		this.moveCoroutine.Stop();
		this.moveCoroutine = null;
	}

	#endregion

	private IEnumerator Move() {
		direction = Direction.Right;
		// Range with int arguments excludes the upper bound, so this picks any direction, 0 to 3.
		Direction newDirection = (Direction)UnityEngine.Random.Range(0, 4);//Random walk
		Vector2 newPosition = Position;
		Vector2 step = Vector2.zero;
		int numSteps = 0;
		teleported = false;
		while (true) {
			// After a teleport the old target is stale, so taking the current position and zeroing
			// numSteps makes the next branch start from here instead of snapping back.
			if (teleported) {
				newPosition = Position;
				numSteps = 0;
				teleported = false;
			}

			// numSteps at zero means the previous step has finished; snapping to newPosition
			// removes rounding drift from adding step numSteps times.
			if (numSteps == 0) {
				this.Position = newPosition;
				_reserver.Position = newPosition;
				CollisionTags oldTags = this.Character.Collider.CollidesWithTags;

				// With the mask narrowed to bombs, a neighbour probe below fails only when a bomb
				// is on that tile.
				this.Character.Collider.CollidesWithTags = CollisionTags.Bomb; //Set it to just be able to collide with bombs

				//Check if the pancake is next to a bomb for eating
				for (int i = 0; i < 4; ++i) {
					// Probes directions 0 to 3 in order; the first blocked neighbour holds the
					// bomb to eat, and at most one bomb is eaten per stop.
					if (!CollisionManager.CanColliderBeHere(this.Character.Collider, Position + Core.Utility.Position.GetVectorFromDirection((Direction)i), false, bombs)) {
						if (bombs.Count != 1) {
							throw new Exception("Found more than one bomb on a tile?");
						}

						this.Character.Collider.CollidesWithTags = oldTags;//Restore the damage collides with collider

						//This pancake will eat the bomb
						Bomb bomb = bombs[0].Tag as Bomb;
						// Another pancake has already claimed this bomb, so the remaining
						// directions are skipped and the pancake goes on to walk.
						if (bomb.IsTaggedAsEaten) {
							break;
						}

						bomb.IsTaggedAsEaten = true;

						Services.AudioManager.PlayOneShot(this._eatBombSounds, this.transform.position);

						string animationName = "Eat" + ((Direction)i).ToString();

						this.sprite.Play(animationName);

						bool bombEaten = false;
						// Holds the walk loop until the eat animation ends, calling Eaten once
						// when the animation reaches frame 2. If a freeze came in between, the
						// coroutine resumes here after the thaw and drops the rest of the
						// animation.
						while (!this.sprite.IsDone) {
							if (this.hasBeenFrozen) {
								this.hasBeenFrozen = false;
								break;
							}

							//Eat the bomb on the second frame
							if (!bombEaten && this.sprite.GetAnimation(animationName).CurrentFrame == 2) {
								//Destroy the bomb
								Bomb b = bombs[0].Tag as Bomb;
								if (b != null) {
									b.Eaten();
								}
								bombEaten = true;
							}

							yield return null;
						}

						break;
					}
				}
				bombs.Clear();

				// Restored here as well because the direction loop can end without finding a bomb.
				this.Character.Collider.CollidesWithTags = oldTags;

				//Random walk	
				newDirection = (Direction)UnityEngine.Random.Range(0, 4);//Random walk
				// HurtBox is dropped from the mask so the player's hurt box does not block the
				// choice of direction.
				this.Character.Collider.CollidesWithTags &= ~CollisionTags.HurtBox;
				int loopCounter = 0;
				// Tries the picked direction, then each lower enum value with wraparound, for
				// example 1, 0, 3, 2. After four failures loopCounter is 4 and numSteps stays 0,
				// so the whole check runs again next frame.
				while (!CollisionManager.CanColliderBeHere(this.Character.Collider, Position + newDirection.GetVectorFromDirection())) {
					newDirection--;
					if (newDirection < 0) {
						newDirection = (Direction)3;
					}

					if (++loopCounter == 4) {
						//Stuck, try again next frame
						this.Character.Collider.CollidesWithTags |= CollisionTags.HurtBox;
						break;
					}
				}

				if (loopCounter != 4) {
					this.Character.Collider.CollidesWithTags |= CollisionTags.HurtBox;

					this.direction = newDirection;
					newPosition = Position + this.direction.GetVectorFromDirection();
					_reserver.Position = newPosition;
					// step is one frame's movement toward the next tile. For example, MoveSpeed 3
					// and Elapsed 1/60 give a step length of 0.05, so numSteps = round(1 / 0.05) =
					// 20 frames per tile.
					step = (newPosition - Position).normalized * this.Data.MoveSpeed * Constants.Elapsed;

					numSteps = Mathf.RoundToInt(1f / step.magnitude);

					this.sprite.Play("Move");

					Services.AudioManager.PlayOneShot(this._moveSounds, this.transform.position);
				}
			} else {
				// Gliding phase: one step per frame, with _reserver held on the destination.
				--numSteps;
				Position += step;
				_reserver.Position = newPosition;

				// A freeze during a glide needs nothing beyond clearing the flag.
				if (this.hasBeenFrozen) {
					this.hasBeenFrozen = false;
				}
			}

			// Returns to the Move animation after any one-shot animation has finished.
			if (this.sprite.IsDone) {
				this.sprite.Play("Move");
			}

			yield return null;
		}
	}

	public override void LateTick() {
		base.LateTick();
	}

	protected override void OnTakeDamage(int damage, Vector2 knockForce, DamageType damageType) {
		base.OnTakeDamage(damage, knockForce, damageType);
	}


	public override void Launch() {
		base.Launch();
		sprite.Play("Launched");
	}

	#region Abilities

	public override void OnTeleport() {
		base.OnTeleport();
		this.teleported = true;
	}

	protected override void OnFreeze() {
		base.OnFreeze();

		this.moveCoroutine.Pause();
		this.sprite.Play("Frozen");

		// Removing the Enemy tag disables the contact-damage branch of OnBodyCollision while
		// frozen; OnThaw adds it back.
		this.Character.Collider.CollisionTags &= ~CollisionTags.Enemy;
		this.hasBeenFrozen = true;
	}

	protected override void OnThaw() {
		base.OnThaw();

		// Thaw can arrive after OnDespawn or Stop has nulled the coroutine.
		if (this.moveCoroutine != null) {
			this.moveCoroutine.Resume();
		}
		
		this.sprite.Play("Move");

		this.Character.Collider.CollisionTags |= CollisionTags.Enemy;
	}

	protected override void OnFreezeShake(Vector2 vector) {
		base.OnFreezeShake(vector);
		this.sprite.GameObject.transform.localPosition = this.originalSpriteLocalPosition + vector;
	}

	#endregion

	protected override void OnBodyCollision(RectCollider self, RectCollider other) {
		base.OnBodyCollision(self, other);

		//Check bomb collision
		if (((other.CollisionTags & CollisionTags.Bomb) != 0) && other.transform.parent.GetComponent<Bomb>() != null) {
			Direction direction = Core.Utility.Position.GeneralDirectionFromVector(self.Center - other.Center);
			this.Character.TakeDamage(Constants.Bomb.EnemyDamage, direction.GetVectorFromDirection() * Constants.Bomb.EnemyExplosionKnockBackForce, DamageType.Explosion);
		}

		// Contact damage: when our Enemy-tagged collider touches a HurtBox, the player is hurt and
		// pushed away from the pancake's centre.
		if ((self.CollisionTags & CollisionTags.Enemy) != 0) {
			//Player bumping into the enemy
			if ((other.CollisionTags & CollisionTags.HurtBox) != 0) {
				Vector2 direction = (other.Center - self.Center).normalized;
				Vector2 forceToApply = direction * Constants.Pancake.KnockBackForce;
				Services.Player.Character.TakeDamage(Constants.Pancake.Damage, forceToApply, DamageType.Bump);
			}
		}
	}

	protected override void OnDeath() {
		base.OnDeath();
		this.moveCoroutine.Stop();
	}

	#region Death Effects

	protected override IEnumerator NormalDieEffect() {
		this.Character.ShadowSprite.Visible = false;

		// Starts the explosion, then waits for base.NormalDieEffect and for the Explode animation
		// to end before making the sprite fully transparent and calling PostDeathEffect.
		this.sprite.Play("Explode");
		this.sprite.GameObject.transform.localPosition += new Vector3(0, 0, 1f);

		yield return base.NormalDieEffect();

		while (!this.sprite.IsDone) {
			yield return null;
		}

		this.sprite.Color = Color.clear;

		base.PostDeathEffect();
	}

	protected override IEnumerator FlyDieEffect() {
		this.sprite.Paused = true;
		// Dying by being launched away unlocks the StratosphericPicnic achievement.
		GlobalProfile.Instance.UnlockAchivement(Achivement.StratosphericPicnic);
		
		yield return base.FlyDieEffect();

		base.PostDeathEffect();
	}

	protected override IEnumerator MeltDieEffect() {
		this.sprite.Visible = false;

		yield return base.MeltDieEffect();

		base.PostDeathEffect();
	}

	#endregion

	/// <summary>
	/// Burn callback: a frozen pancake melts and the callback returns true; otherwise it returns
	/// false and nothing else happens.
	/// </summary>
	private bool OnBurned() {
		if (IsFrozen) {
			//Shatter the pancake
			Melt();
			return true;
		}

		return false;
	}

	public override void EnterTransitionEnd() {
		base.EnterTransitionEnd();
		Position2D.AutoDepth = true;
	}
}
