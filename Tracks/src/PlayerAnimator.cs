using UnityEngine;
using Core;

/// <summary>
/// The player's sprite: picks the animation from the state and the look direction, as
/// JennyAnimator does for the knights.
/// </summary>
public class PlayerAnimator
{
	/// <summary>
	/// States from this index on have a single undirected animation instead of four directional
	/// ones.
	/// </summary>
	const int NoDirectionAnimationOffset = 4;

	static readonly string[] stateNames = { "Stand", "Walk", "Attack", "Push", "Die", "GainItem" };
	static readonly string[] directionNames = { "Right", "Up", "Left", "Down" };

	SpriteAnimation animation;
	Direction lookDirection = Direction.Down;
	PlayerAnimation currentAnimation = PlayerAnimation.Standing;

	public void Create(string animationGroup, Transform parentTransform)
	{
		animation = Services.AnimationManager.CreateAnimation(animationGroup, parentTransform);
		ApplyChanges();
	}

	public void Destroy()
	{
		animation.Destroy();
	}

	public SpriteAnimation Sprite
	{
		get { return animation; }
	}

	public GameObject GameObject
	{
		get { return animation.GameObject; }
	}

	public PlayerAnimation State
	{
		get { return currentAnimation; }
		set
		{
			if (currentAnimation != value)
			{
				currentAnimation = value;
				ApplyChanges();
			}
		}
	}

	public Direction LookDirection
	{
		get { return lookDirection; }
		set
		{
			if (lookDirection != value)
			{
				lookDirection = value;
				ApplyChanges();
			}
		}
	}

	public bool IsDone
	{
		get { return animation.IsDone; }
	}

	public float Alpha
	{
		get { return animation.Alpha; }
		set { animation.Alpha = value; }
	}

	/// <summary>
	/// Directional states are named state + direction, e.g. "WalkLeft"; the others by the state.
	/// </summary>
	private void ApplyChanges()
	{
		string name = stateNames[(int)currentAnimation];
		animation.Play((int)currentAnimation >= NoDirectionAnimationOffset ? name : name + directionNames[(int)lookDirection]);
	}
}
