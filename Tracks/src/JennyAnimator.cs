/*
 * Drives one SpriteAnimation for a character, choosing the clip name from a state and a look
 * direction. Create must run first: it builds the animation through the AnimationManager and fills
 * the name table, starting at Walk facing Down. Setting State or LookDirection replays the
 * matching clip only when the value actually differs, while Play always replays it.
 */
using UnityEngine;
using Core;

public class JennyAnimator
{
    /// <summary>
    /// States whose int value is at or above this have a single clip with no direction variants.
    /// </summary>
    const int NoDirectionAnimationOffset = 3;

    string[] animationNames;
    SpriteAnimation animation;
    Direction lookDirection;
    JennyAnimation currentAnimation;

    public event System.Action<IAnimatedObject> ReachedEnd
    {
        add { animation.ReachedEnd += value; }
        remove { animation.ReachedEnd -= value; }
    }
    
	public void Create(string animationGroup, Transform parentTransform)
    {
		animation = Services.AnimationManager.CreateAnimation(animationGroup, parentTransform);
        // Order matters: the first twelve names are four per directional state, and the last three
        // belong to the direction-less states in enum order.
        animationNames = new string[] 
        {
            "WalkRight",
            "WalkUp",
            "WalkLeft",
            "WalkDown",
            "AttackRight",
            "AttackUp",
            "AttackLeft",
            "AttackDown",
            "FrozenRight",
            "FrozenUp",
            "FrozenLeft",
            "FrozenDown",
            "Die",
            "Fly",
            "Special"
        };

        lookDirection = Direction.Down;
        currentAnimation = JennyAnimation.Walk;
	}

	public void Destroy()
	{
		animation.Destroy();
	}

    public GameObject GameObject
    {
        get { return animation.GameObject; }
    }

    public JennyAnimation State
    {
        get 
        {
            return currentAnimation;
        }
        set
        {
            if(currentAnimation != value)
            {
                currentAnimation = value;
                ApplyChanges();
            }
        }
    }

    public int CurrentFrame
    {
        get
        {
            return animation.GetAnimation(GetAnimationID(lookDirection)).CurrentFrame;
        }
    }

    public Direction LookDirection
    {
        get
        {
            return lookDirection;
        }
        set
        {
            if(lookDirection != value)
            {
                lookDirection = value;
                ApplyChanges();
            }
        }
    }

    public Color Color
    {
        get { return animation.Color; }
        set { animation.Color = value; }
    }

    public bool IsDone
    {
        get { return animation.IsDone; }
    }

    public bool IsVisible
    {
        get { return animation.Visible; }
        set { animation.Visible = value; }
    }

    public void Play()
    {
        ApplyChanges();
    }

    public void Pause()
    {
        animation.Paused = true;
    }

    public IAnimationSettings GetCurrentAnimationSettings()
    {
        return animation.GetAnimation(GetAnimationID(lookDirection));
    }

    private void ApplyChanges()
    {
        string animationID = GetAnimationID(lookDirection);
        animation.Play(animationID);

        Vector2 offset = GetAnimationOffset(State);
        // The y of the offset is negated before it is applied; GetAnimationOffset returns zero, so
        // the applied offset is zero.
        offset.y *= -1;
        animation.Offset = offset;
    }

    private Vector2 GetAnimationOffset(JennyAnimation state)
    {
        return Vector2.zero;
    }

    /// <summary>
    /// Directional states use State*4+direction: (int)State 1 with (int)direction 2 gives index 6,
    /// AttackLeft. Other states skip past those twelve, so (int)State 4 gives 12+4-3 = 13, Fly, and
    /// direction is ignored.
    /// </summary>
    private string GetAnimationID(Direction direction)
    {
        if ((int)State >= NoDirectionAnimationOffset)
        {
            return animationNames[12 + (int)State - NoDirectionAnimationOffset];
        }
        return animationNames[(int)State*4+(int)direction];
    }
}
