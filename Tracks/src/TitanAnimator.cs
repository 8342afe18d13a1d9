using UnityEngine;
using Core;

/// <summary>
/// The titan's sprite, playing the animation named by the way it looks ("Right", "Up", "Left",
/// "Down").
/// </summary>
public class TitanAnimator
{
	static readonly string[] directionNames = { "Right", "Up", "Left", "Down" };

	private Direction lookDirection = Direction.None;

	public SpriteAnimation Sprite { get; private set; }

	public void Create(string animationGroup, Transform parentTransform)
	{
		Sprite = Services.AnimationManager.CreateAnimation(animationGroup, parentTransform);
	}

	public void Look(Direction direction)
	{
		if (lookDirection != direction)
		{
			lookDirection = direction;
			Sprite.Play(directionNames[(int)direction]);
		}
	}
}
