using UnityEngine;

namespace Core.ConstantTypes.Enemies
{
  /// <summary>
  /// Collection of constants relating to the Ghost class
  /// </summary>
  public class Ghost : Enemy
  {
    [SerializeField]
    private float _attackHeight = 1.25f;

    [SerializeField]
    private float _attackRiseSpeed = 1.0f;

    /// <summary>
    /// The name suggests a squared length; with the default of 1 the squared and plain values are
    /// equal.
    /// </summary>
    [SerializeField]
    private float _lengthBeforeRisingSqr = 1.0f;

    /// <summary>
    /// The default is 1, equal whether or not it is squared.
    /// </summary>
    [SerializeField]
    private float _lengthBeforeFallingSqr = 1.0f;

    [SerializeField]
    private Vector2 _playerOffset = Vector2.zero;

    /// <summary>
    /// The default is 2.5; it multiplies the ghost's squared step when checking whether it has
    /// reached the player.
    /// </summary>
    [SerializeField]
    private float _killAreaMultiplier = 2.5f;

    /// <summary>
    /// The default is 0.16 seconds.
    /// </summary>
    [SerializeField]
    private float _transitionAnimationCooldown = 0.16f;

    /// <summary>
    /// Gets the height of the player's attack.
    /// </summary> 
    /// <value>
    /// The attack height.
    /// </value>
    public float AttackHeight
    {
      get { return _attackHeight; }
    }

    /// <summary>
    /// Gets the move speed of the ghost's attack.
    /// </summary> 
    /// <value>
    /// The speed.
    /// </value>
    public float AttackRiseSpeed
    {
      get { return _attackRiseSpeed; }
    }

    /// <summary>
    /// Gets the length of the ghost's time in the air before he moves towards the player.
    /// </summary>
    /// <value>
    /// The length in world units.
    /// </value>
    public float LengthBeforeRisingSqr
    {
      get { return _lengthBeforeRisingSqr; }
    }

    /// <summary>
    /// Gets the length before the ghost falls after the player after his offset.
    /// </summary>
    /// <value>
    /// The length.
    /// </value>
    public float LengthBeforeFallingSqr
    {
      get
      {
        return _lengthBeforeFallingSqr;
      }
    }

    /// <summary>
    /// Gets the player offset.
    /// </summary>
    /// <value>
    /// The offset.
    /// </value>
    public Vector2 PlayerOffset
    {
      get { return _playerOffset; }
    }

    public float KillAreaMultiplier
    {
      get { return _killAreaMultiplier; }
    }

    /// <summary>
    /// The length of the idlechange animation.
    /// </summary>
    public float TransitionAnimationCooldown
    {
      get { return _transitionAnimationCooldown; }
    }
  }
}
