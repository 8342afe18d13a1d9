/*
 * Gives a game character health, damage, timed invincibility with sprite flickering, knockback,
 * collision-aware movement, a shadow sprite and teleporting. Set must run before use: it builds
 * the shadow, gathers the drawer's sprites and their alphas, places the feet and fills Health.
 * Tick counts invincibility down in fixed 1/60 steps and stops the flicker once time runs out,
 * while TakeDamage and StartFlickering start it. Movement goes from Move to MoveStep, which falls
 * back to SnapToEdges per axis and to GlideAroundCorner, and that calls MoveStep again with one
 * less recursion level. Outside code reacts through the events raised inside these steps.
 */
using System;
using System.Collections.Generic;

using Coroutines;

using Core;
using Core.Collision;
using Core.ConstantTypes;
using Core.Utility;

using UnityEngine;

[RequireComponent(typeof(Position2D))]
public class Character : MonoBehaviour, IUpdatable, ITeleportable
{
	#region Events
	public event DeathCallback DeathCallback;
	public event TakeDamageCallback TakeDamageCallback;
	public event KnockbackStartCallback KnockbackStartCallback;
	public event KnockbackEndCallback KnockbackEndCallback;
	public event InvincibleStartCallback InvincibleStartCallback;
	public event InvincibleEndCallback InvincibleEndCallback;
	public event TeleportCallback TeleportCallback;
	public event BurnedCallback BurnedCallback;
	#endregion
	
	#region Properties
	/// <summary>
	/// Assigned by Set; most properties below read straight from it, so they have no meaning before
	/// Set runs.
	/// </summary>
	public Core.ConstantTypes.Character Data { get; protected set; }
	
	// Character data properties
	public int StartingHealth { get { return Data.StartingHealth; } }
	public bool IsKnockable { get { return Data.IsKnockable; } }
	public bool CanGlide { get { return Data.CanGlide; } }
	public float KnockTime { get { return Data.KnockTime; } }
	public float MoveSpeed { get { return Data.MoveSpeed; } }
	public Vector2 FeetOffset { get { return Data.FeetOffset; } }
	public SpriteAnimation ShadowSprite { get; private set; }
	public float InvincibleTime { get { return Data.InvincibleTime; } }
	public Vector2 ShadowOffset { get { return Data.ShadowOffset; } }
	public bool ShouldDieOverSpikes { get { return Data.ShouldDieOverSpikes; } }
	#endregion
	
	
	/// <summary>
	/// Creates the shadow as a child animation of this transform, records its starting alpha in
	/// ShadowDefaultAlpha and leaves it hidden; the IsVisible setter is what shows it.
	/// </summary>
	public void CreateShadow()
	{
		ShadowSprite = Services.AnimationManager.CreateAnimation("ShadowBlob", transform);

		ShadowSprite.Play("Character");
		
		ShadowDefaultAlpha = ShadowSprite.Alpha;

		ShadowSprite.Visible = false;
	}
	
	void Awake()
	{
		position2D = GetComponent<Position2D>();
	}
	
	#region ICoreComponent implementation
	public void Initialize()
	{
	
	}

	/// <summary>
	/// Releases what Set and CreateShadow built: destroys the shadow, stops the flicker (raising
	/// InvincibleEndCallback if one was running) and the knockback, and destroys each gathered
	/// sprite's material. Because ShadowSprite becomes null, a later Set creates a fresh shadow.
	/// </summary>
	public void Cleanup()
	{
		ShadowSprite.Destroy();
		ShadowSprite = null;

		CancelFlickering(true);
		knockCoroutine.Stop();
		
		flickerCoroutine = null;
		knockCoroutine = null;

		foreach (var sprite in sprites)
		{
			Destroy(sprite.PackedSprite.renderer.material);
		}
		
		sprites.Clear();
	}
	
	public void Tick()
	{
		// Each call removes one fixed 1/60 step from invincibleCounter; once it is at or below
		// zero, the next call stops a still-running flicker and raises InvincibleEndCallback.
		if (IsInvincible)
		{
			invincibleCounter -= FixedDeltaTime;
		}
		else if (flickerCoroutine != null)
		{
			CancelFlickering(true);
		}
	}
	#endregion

	#region IUpdatable implementation
	public int UpdateOrder
	{
		get { return Constants.UpdateOrder.Character; }
	}

	
	public int StartOrder
	{
		get { return Constants.StartupOrder.Character; }
	}
	#endregion


	/// <summary>
	/// Can be called again on the same object; each call rebuilds the sprite list, moves the feet
	/// and resets Health to StartingHealth.
	/// </summary>
	public void Set(Core.ConstantTypes.Character characterData, GameObject drawerObject, object owner, bool isTileBased = false)
	{
		this.isTileBased = isTileBased;

		// The shadow is created on the first Set, and again after Cleanup has nulled it.
		if (ShadowSprite == null)
		{
			CreateShadow();
		}

		Owner = owner;
		Data = characterData;

		// Get sprites out for flickering
		drawerGameObject = drawerObject;
		// Only PackedSprite components on the drawer object and its direct children are collected,
		// not deeper descendants. Each keeps its current alpha as the base that flicker factors
		// multiply.
		sprites = new List<FlickerCollection>();
		foreach (PackedSprite packed in drawerObject.GetComponents<PackedSprite>())
		{
			FlickerCollection item = new FlickerCollection();
			item.PackedSprite = packed;
			item.Alpha = packed.gameObject.renderer.material.color.a;
			sprites.Add(item);
		}
		int childCount = drawerObject.transform.GetChildCount();
		for (int i = 0; i < childCount; i++)
		{
			foreach (PackedSprite packed in drawerObject.transform.GetChild(i).GetComponents<PackedSprite>())
			{
				FlickerCollection item = new FlickerCollection();
				item.PackedSprite = packed;
				item.Alpha = packed.gameObject.renderer.material.color.a;
				sprites.Add(item);
			}
		}

		ShadowSprite.GameObject.transform.localPosition = ShadowOffset;
		ShadowSprite.GameObject.transform.localScale = characterData.ShadowScale;
		Position2D.SetDepth(ShadowSprite.GameObject.transform, Constants.DepthOrder.Shadow);

		// The feet target is the current Position shifted by half a tile on each axis;
		// SetFeetPosition then subtracts FeetOffset, plus HalfPixel on y when not tile-based.
		Vector2 feetPosition = Position + new Vector2(Constants.Tile.Width / 2f, Constants.Tile.Height / 2f);
		SetFeetPosition(feetPosition);

		Health = StartingHealth;

		// The collider's Tag points back at this character, so code holding only the collider can
		// reach it.
		_bodyCollider.Tag = this;
	}

	public int Health { get; set; }
	
	/// <summary>
	/// TakeDamage can push Health below zero; any value of zero or less counts as dead.
	/// </summary>
	public bool IsAlive { get { return Health > 0; } }

	/// <summary>
	/// Acts only on a living character, so repeated calls run Die once; it also stops the flicker
	/// with InvincibleEndCallback and any knockback.
	/// </summary>
	public void Kill()
	{
		if (IsAlive)
		{
			Health = 0;

			Die();
			CancelFlickering(true);
			knockCoroutine.Stop();
		}
	}
	
	public void TakeDamage(int amount, Vector2 force, DamageType damageType)
	{
		// A Fire hit goes to BurnedCallback first; if it returns true the hit is absorbed and
		// nothing else happens, not even the invincibility check.
		if (damageType == DamageType.Fire && BurnedCallback != null)
		{
			if (BurnedCallback())
			{
				return;
			}
		}
		
		// Damage lands only when the timed invincibility has expired, the character data is not
		// flagged invincible, and the character is alive.
		if (!IsInvincible && !Data.IsInvincible && IsAlive)
		{
			Health -= amount;

			// Do a callback
			if (TakeDamageCallback != null)
			{
				TakeDamageCallback(amount, force, damageType);
			}

			if (IsKnockable)
			{
				// A new hit replaces any running knockback; the completion handler clears
				// knockCoroutine, which is what turns IsKnocked false again.
				knockCoroutine.Stop();
				knockCoroutine = Services.CoroutineManager.StartCoroutine(Knock(force), e => knockCoroutine = null);
			}

			if (Health <= 0)
			{
				Die();
			}
			else
			{
				// A surviving hit always refreshes the invincibility timer, but a flicker already
				// running is kept and InvincibleStartCallback is not raised again.
				invincibleCounter = InvincibleTime;

				if (flickerCoroutine == null)
				{
					flickerCoroutine = Services.CoroutineManager.StartCoroutine(InvincibleFlicker(), EndInvincibleFlicker);

					if (InvincibleStartCallback != null)
					{
						InvincibleStartCallback();
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides or shows the drawer object and the shadow together.
	/// </summary>
	public bool IsVisible
	{
		get
		{
			return drawerGameObject.active;
		}
		set
		{
			drawerGameObject.active = value;
			ShadowSprite.Visible = value;
		}
	}
	public RectCollider Collider
	{
		get
		{
			return _bodyCollider;
		}
	}
	public bool IsInvincible
	{
		get
		{
			return invincibleCounter > 0;
		}
	}
	
	public bool IsKnocked
	{
		get
		{
			return knockCoroutine != null;
		}
	}

	public object Owner { get; private set; }

	/// <summary>
	/// Depth follows the feet rather than the transform position, so characters sort by where they
	/// stand; if GetDepth throws, the object's name is logged and depth is left unchanged. The
	/// shadow's depth is reapplied on every call.
	/// </summary>
	public void LateTick()
	{
		if (position2D.AutoDepth)
		{
			try
			{
				position2D.Depth = Position2D.GetDepth(FeetPosition);
			}
			catch
			{
				UnityEngine.Debug.Log(gameObject.name);
			}
		}

		Position2D.SetDepth(ShadowSprite.GameObject.transform, Constants.DepthOrder.Shadow);
	}
	
	#region Position
	public Vector2 Position
	{
		get
		{
			return position2D.Position;
		}
		set
		{
			position2D.Position = value;
		}
	}
	
	/// <summary>
	/// Returns what the gameObject transform position would be if there
	/// was no offset.
	/// </summary>
	public Vector2 CalculatePosition(Vector2 feetPosition)
	{
		return feetPosition - FeetOffset;
	}
	
	/// <summary>
	/// Position becomes position minus FeetOffset, with a further HalfPixel (1/96) taken off y when
	/// the character is not tile-based. For example, FeetOffset (0.5, 0.25) and feet at (3.5, 4.25)
	/// give Position (3, 4) when tile-based.
	/// </summary>
	public void SetFeetPosition(Vector2 position)
	{
		if (isTileBased)
		{
			Position = position - FeetOffset;
		}
		else
		{
			Position = position - FeetOffset - new Vector2(0f, HalfPixel);
		}
	}
	public Vector2 GetFeetPosition()
	{
		if (isTileBased)
		{
			return Position + FeetOffset + new Vector2(0f, HalfPixel); // Disgustingly, it's not positioning the same as if the character was moving.
		}
		else
		{
			return Position + FeetOffset;
		}
	}
	
	/// <summary>
	/// Plain Position plus FeetOffset, without the HalfPixel that GetFeetPosition adds for
	/// tile-based characters; LateTick sorts depth by this value.
	/// </summary>
	public Vector2 FeetPosition
	{
		get
		{
			return new Vector2(position2D.Position.x + FeetOffset.x, position2D.Position.y + FeetOffset.y);
		}
	}
	
	/// <summary>
	/// Middle of the collider rectangle measured from Position, ignoring FeetOffset and any local
	/// offset of the collider.
	/// </summary>
	public Vector2 Center
	{
		get
		{
			return Position + new Vector2(Collider.Width / 2f, Collider.Height / 2f);
		}
	}
	#endregion

	[SerializeField] private RectCollider _bodyCollider;

	#region Moving
	public bool Move(Direction direction, float moveSpeed = 0)
	{
		// A speed of 0 means the character's own MoveSpeed.
		if (moveSpeed == 0)
		{
			moveSpeed = MoveSpeed;
		}
		return Move(Core.Utility.Position.GetVectorFromDirection(direction), moveSpeed);
	}
	/// <summary>
	/// One call moves one fixed tick: direction times speed times 1/60, so direction (1, 0) at
	/// speed 3 moves 0.05 units. The direction is not normalized, so a longer vector moves farther.
	/// </summary>
	public bool Move(Vector2 direction, float moveSpeed = 0)
	{
		if (moveSpeed == 0)
		{
			moveSpeed = MoveSpeed;
		}
		return MoveStep(direction * moveSpeed * FixedDeltaTime);
	}

	/// <summary>
	/// Returns true if the character made any progress. A full step is taken when the collider fits
	/// at the target; otherwise each axis is snapped toward the obstacle on its own, so a diagonal
	/// move into a wall still slides along it. Gliding is tried on top of that; maxRecursion drops
	/// by one each time GlideAroundCorner calls back here, and gliding stops once it is below zero.
	/// </summary>
	private bool MoveStep(Vector2 step, int maxRecursion = 8)
	{
		if (step == Vector2.zero) { return true; }

		var moveDistance = step;
		var nextPosition = Position + moveDistance;

		bool wasSuccessful;

		// This list goes to both CanColliderBeHere and GlideAroundCorner, which iterates whatever
		// colliders it holds.
		var exclude = new List<RectCollider>();
		if (CollisionManager.CanColliderBeHere(_bodyCollider, nextPosition, true, exclude))
		{
			Position = nextPosition;
			wasSuccessful = true;
		}
		else
		{
			var successX = SnapToEdges(new Vector2(moveDistance.x, 0));
			var successY = SnapToEdges(new Vector2(0, moveDistance.y));

			wasSuccessful = successX || successY;
			if (CanGlide && maxRecursion >= 0)
			{
				wasSuccessful = GlideAroundCorner(step, exclude, maxRecursion) || wasSuccessful;
			}
		}

		return wasSuccessful;
	}
	
	/// <summary>
	/// Moves as far as possible along distanceToMove without overlapping and returns whether the
	/// position changed. A zero-length vector leaves left equal to right, so no probe runs and it
	/// returns false.
	/// </summary>
	private bool SnapToEdges(Vector2 distanceToMove)
	{
		float distance = distanceToMove.magnitude;
		
		// binary search to get adjacent to the collider
		float left = ColliderRectEpsilon;
		// Binary search over travel distance: each probe that fits raises largestSuccess and moves
		// left just past it, each failure pulls right just below it. With distance 0.05 the range
		// is 0.008 to 0.058 and the first probe is 0.033.
		float right = distance + ColliderRectEpsilon;
		float largestSuccess = 0;
		while (left < right)
		{
			float give = (right - left) / 2;
			float toTest = left + give;
			
			if (CollisionManager.CanColliderBeHere(_bodyCollider, Position + distanceToMove * (toTest / distance)))
			{
				largestSuccess = Math.Max(largestSuccess, toTest);
				left = toTest + ColliderRectEpsilon;
			}
			else
			{
				right = toTest - ColliderRectEpsilon;
			}
		}
		
		// try to actually get past that epsilon (for floating point imprecision)
		left = right;
		// After the search, right is the tightest bound; it is tried once, and if it does not fit,
		// the best fitting probe is used instead.
		bool moved = false;
		if (left < distance)
		{
			var pos = Position + distanceToMove * (left / distance);
			if (CollisionManager.CanColliderBeHere(_bodyCollider, pos))
			{
				Position = pos;
				moved = true;
			}
		}
		
		// store any progress we've made
		if (!moved && largestSuccess > 0)
		{
			Position += distanceToMove * (largestSuccess / distance);
			moved = true;
		}
		
		return moved;		
	}

	/// <returns><c>true</c>, if around corner was glided, <c>false</c> otherwise.</returns>
	/// <param name="moveDirection">Move direction.</param>
	private bool GlideAroundCorner(Vector2 moveDirection, List<RectCollider> collidedAgainstColliders, int maxRecursion = 5)
	{
		// Only glide if we're moving in one direction
		if (moveDirection.x != 0 && moveDirection.y != 0)
		{
			// Diagonal steps never glide; only steps with a zero x or y component do.
			return false;
		}
		
		// For a one-axis move, each listed collider is checked for a corner clip: the face being
		// hit comes from the hitbox centers, and colliders whose overlap across the move exceeds
		// the matching Data.GlideOffset value are skipped. The first collider whose two probe
		// positions are both free makes the character step sideways at full MoveSpeed for one
		// tick.
		var movingLeftRight = moveDirection.y == 0;
		var charHitbox = _bodyCollider.GetHitBox();
		
		foreach (var collider in collidedAgainstColliders)
		{
			var colliderHitbox = collider.GetHitBox();
			
			// Get which face we're colliding with
			Direction colFace;
			if (movingLeftRight)
			{
				// colFace names which side of the obstacle the character's center lies on; equal
				// centers give no face and the collider is skipped.
				if (charHitbox.Center.y > colliderHitbox.Center.y)
				{
					colFace = Direction.Up;
					// The overlap across the move direction must stay within the glide tolerance,
					// so only shallow corner clips are slid around.
					if (colliderHitbox.Bottom - charHitbox.Top > Data.GlideOffsetBottom)
					{
						continue;
					}
				}
				else if (charHitbox.Center.y < colliderHitbox.Center.y)
				{
					colFace = Direction.Down;
					if (charHitbox.Bottom - colliderHitbox.Top > Data.GlideOffsetTop)
					{
						continue;
					}
				}
				else
				{
					continue;
				}
			}
			else
			{
				if (charHitbox.Center.x > colliderHitbox.Center.x)
				{
					colFace = Direction.Right;
					if (colliderHitbox.Right - charHitbox.Left > Data.GlideOffsetRight)
					{
						continue;
					}
				}
				else if (charHitbox.Center.x < colliderHitbox.Center.x)
				{
					colFace = Direction.Left;
					if (charHitbox.Right - colliderHitbox.Left > Data.GlideOffsetLeft)
					{
						continue;
					}
				}
				else
				{
					continue;
				}
			}
			
			// The sign picks the direction of the slide, perpendicular to the move: positive for
			// Right or Up faces, negative otherwise.
			float glideSign = colFace == Direction.Right || colFace == Direction.Up ? 1 : -1;
			// glidePosition is the spot just off the obstacle's corner on the chosen side, kept
			// HalfPixel clear; moveTarget is that spot shifted by the character's size plus
			// HalfPixel along the move axis.
			Vector2 glidePosition = default(Vector2);
			Vector2 moveTarget = default(Vector2);
			if (movingLeftRight)
			{
				if (moveDirection.x > 0)
				{
					if (colFace == Direction.Down)
					{
						glidePosition.x = colliderHitbox.Left;
						glidePosition.y = colliderHitbox.Top - (charHitbox.Height + HalfPixel);
					}
					else if (colFace == Direction.Up)
					{
						glidePosition.x = colliderHitbox.Left;
						glidePosition.y = colliderHitbox.Bottom + HalfPixel;
					}
					else { continue; }
					
					moveTarget.x = glidePosition.x - (charHitbox.Width + HalfPixel);
					moveTarget.y = glidePosition.y;
				}
				else // moveDirection.x < 0
				{				
					
					if (colFace == Direction.Down)
					{
						glidePosition.x = colliderHitbox.Right - (charHitbox.Width + HalfPixel);
						glidePosition.y = colliderHitbox.Top - (charHitbox.Height + HalfPixel);
					}
					else if (colFace == Direction.Up)
					{
						glidePosition.x = colliderHitbox.Right - (charHitbox.Width + HalfPixel);
						glidePosition.y = colliderHitbox.Bottom + HalfPixel;
					}
					else { continue; }
					
					moveTarget.x = glidePosition.x + (charHitbox.Width + HalfPixel);
					moveTarget.y = glidePosition.y;
				}
			}
			else
			{
				if (moveDirection.y > 0)
				{
					if (colFace == Direction.Left)
					{
						glidePosition.x = colliderHitbox.Left - (charHitbox.Width + HalfPixel);
						glidePosition.y = colliderHitbox.Top;
					}
					else if (colFace == Direction.Right)
					{
						glidePosition.x = colliderHitbox.Right + HalfPixel;
						glidePosition.y = colliderHitbox.Top;
					}
					else { continue; }
					
					moveTarget.x = glidePosition.x;
					moveTarget.y = glidePosition.y - (charHitbox.Height + HalfPixel);
				}
				else // moveDirection.y < 0
				{
					if (colFace == Direction.Left)
					{
						glidePosition.x = colliderHitbox.Left - (charHitbox.Width + HalfPixel);
						glidePosition.y = colliderHitbox.Bottom - (charHitbox.Height + HalfPixel);
					}
					else if (colFace == Direction.Right)
					{
						glidePosition.x = colliderHitbox.Right + HalfPixel;
						glidePosition.y = colliderHitbox.Bottom - (charHitbox.Height + HalfPixel);
					}
					else { continue; }
					
					moveTarget.x = glidePosition.x;
					moveTarget.y = glidePosition.y + (charHitbox.Height + HalfPixel);
				}
			}
			
			// Check if there is room in a direction to glide, and
			// glide if there is.
			if (CollisionManager.CanColliderBeHere(_bodyCollider, glidePosition)
				&& CollisionManager.CanColliderBeHere(_bodyCollider, moveTarget))
			{
				// For example, MoveSpeed 3 against an Up face while moving left or right gives a
				// step of +0.05 on y.
				var speed = MoveSpeed * FixedDeltaTime * glideSign;
				return MoveStep(new Vector2(movingLeftRight ? 0 : speed, movingLeftRight ? speed : 0), maxRecursion - 1);
			}
		}
		
		return false;
	}
	#endregion

	#region Invincibility
	/// <summary>
	/// Seconds of invincibility left; IsInvincible holds while this is above zero.
	/// </summary>
	float invincibleCounter = 0;

	/// <summary>
	/// Chooses which HalfPixel adjustment SetFeetPosition and GetFeetPosition apply.
	/// </summary>
	bool isTileBased;

	#region Flickering
	/// <summary>
	/// Runs until stopped from outside. It first re-reads each sprite's current alpha as the base,
	/// then cycles ten frames: factors 1, 2/3, 1/3, 0 over four frames, then 0, 0.2, 0.4, 0.6, 0.8,
	/// 1 over six, each multiplied by the base alpha.
	/// </summary>
	private System.Collections.IEnumerator InvincibleFlicker()
	{
		float alpha = 1;
		for(int i = 0; i < sprites.Count; i++)
		{
			FlickerCollection collection = sprites[i];
			collection.Alpha = collection.PackedSprite.gameObject.renderer.material.color.a;
			// FlickerCollection is a struct, so the changed copy must be written back into the
			// list.
			sprites[i] = collection;
		}

		while (true)
		{
			for (int i = 3; i >= 0; i--)
			{
				alpha = 1f * i / 3;
				foreach (FlickerCollection collection in sprites)
				{
					Color color = collection.PackedSprite.gameObject.renderer.material.color;
					color.a = collection.Alpha * alpha;
					collection.PackedSprite.gameObject.renderer.material.color = color;
				}
				yield return null;
			}
			for (int i = 0; i < 6; i++)
			{
				alpha = 1f * i / 5;
				foreach (FlickerCollection collection in sprites)
				{
					Color color = collection.PackedSprite.gameObject.renderer.material.color;
					color.a = collection.Alpha * alpha;
					collection.PackedSprite.gameObject.renderer.material.color = color;
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// Completion handler given to StartCoroutine: restores each sprite's stored base alpha and
	/// clears the handle so a new flicker can start.
	/// </summary>
	private void EndInvincibleFlicker(ICoroutineID id)
	{
		foreach (FlickerCollection collection in sprites)
		{
			Color color = collection.PackedSprite.gameObject.renderer.material.color;
			color.a = collection.Alpha;
			collection.PackedSprite.gameObject.renderer.material.color = color;
		}
		flickerCoroutine = null;
	}
	#endregion

	#region Knockback
	/// <summary>
	/// Moves from Position toward Position plus force along a SmoothStep curve over KnockTime
	/// seconds in 1/60 steps, about 15 steps for a KnockTime of 0.25. Each frame moves only the
	/// difference through MoveStep, so obstacles cut the distance short while the timer still runs
	/// to the end.
	/// </summary>
	private System.Collections.IEnumerator Knock(Vector2 force)
	{
		// Do a callback
		if (KnockbackStartCallback != null)
		{
			KnockbackStartCallback();
		}

		Vector2 startPosition = Position;
		Vector2 endPosition = startPosition + force;

		float knockCounter = 0;
		while (knockCounter < KnockTime)
		{
			knockCounter += FixedDeltaTime;

			float fraction = knockCounter / KnockTime;

			Vector2 nextPosition, diff;
			nextPosition.x = Mathf.SmoothStep(startPosition.x, endPosition.x, fraction);
			nextPosition.y = Mathf.SmoothStep(startPosition.y, endPosition.y, fraction);

			// Add the collider local transform to the subtraction, as the moveTo
			// function takes the collider into account when moving.
			diff = nextPosition - Position + new Vector2(Collider.transform.localPosition.x, -Collider.transform.localPosition.y);

			MoveStep(diff);

			yield return null;
		}

		if (KnockbackEndCallback != null)
		{
			KnockbackEndCallback();
		}
	}
	#endregion

	#region Death
	/// <summary>
	/// A DeathCallback handler takes over entirely; without one the character is only hidden.
	/// </summary>
	private void Die()
	{
		if (DeathCallback != null)
		{
			DeathCallback();
		}
		else
		{
			IsVisible = false;
		}
	}
	#endregion
	#endregion

	#region Flicker API
	/// <summary>
	/// Stops the flicker and clears the handle but leaves invincibleCounter as is, so IsInvincible
	/// can stay true. InvincibleEndCallback fires only when a flicker was running and the caller
	/// asks for it.
	/// </summary>
	public void CancelFlickering(bool sendInvincibleCallback = false)
	{
		if (flickerCoroutine != null)
		{
			flickerCoroutine.Stop();
			flickerCoroutine = null;

			if (sendInvincibleCallback && InvincibleEndCallback != null)
			{
				InvincibleEndCallback();
			}
		}
	}

	/// <summary>
	/// A time of 0 means Data.InvincibleTime. The counter is reset even while a flicker runs, but a
	/// second coroutine is not started then.
	/// </summary>
	public void StartFlickering(bool sendInvincibleCallback = false, float time = 0)
	{
		invincibleCounter = time == 0 ? InvincibleTime : time;

		if (flickerCoroutine == null)
		{
			flickerCoroutine = Services.CoroutineManager.StartCoroutine(InvincibleFlicker(), EndInvincibleFlicker);

			if (sendInvincibleCallback && InvincibleStartCallback != null)
			{
				InvincibleStartCallback();
			}
		}
	}
	#endregion

	#region Private Variables
	/// <summary>
	/// All timing here advances by this fixed step per call, independent of real frame time.
	/// </summary>
	private const float FixedDeltaTime = 1f / 60f;
	/// <summary>
	/// Margin kept between hitboxes in gliding and in feet placement.
	/// </summary>
	private const float HalfPixel = 1f / 96f;
	/// <summary>
	/// Resolution of the SnapToEdges search; each probe narrows the range by this much beyond
	/// halving.
	/// </summary>
	private const float ColliderRectEpsilon = 0.008f;
	
	Position2D position2D;
	
	GameObject drawerGameObject;

	ICoroutineID flickerCoroutine, knockCoroutine;

	List<FlickerCollection> sprites;

	/// <summary>
	/// Pairs a sprite with the base alpha that flicker factors are multiplied by.
	/// </summary>
	private struct FlickerCollection
	{
		public PackedSprite PackedSprite;
		public float Alpha;
	}

	public float ShadowDefaultAlpha
	{
		get;
		private set;
	}

	#endregion




	#region Custom Custom Custom

	/// <summary>
	/// Does nothing when CanBeTeleported is false. The tile type is read before moving; after the
	/// feet land on the tile and TeleportCallback runs, a SpikeFloor tile kills characters whose
	/// data sets ShouldDieOverSpikes.
	/// </summary>
	public virtual void Teleport(Point tile)
	{
		if (CanBeTeleported)
		{
			World.TileType tileType = Services.World.GetTileTypeAt(tile);

			SetFeetPosition(Core.Utility.Position.ToWorldFeetPosition(tile));

			if (TeleportCallback != null)
			{
				TeleportCallback();
			}

			if (tileType == World.TileType.SpikeFloor && ShouldDieOverSpikes)
			{
				Kill();
			}
		}
	}

	[SerializeField] private bool _canBeTeleported = true;
	public bool CanBeTeleported { get { return _canBeTeleported; } }

	#endregion
}
