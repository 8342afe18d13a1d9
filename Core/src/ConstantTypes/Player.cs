using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// Collection og constants relating to the Player class
  /// </summary>
  public class Player : Character
  {
    [SerializeField]
    private float _pushHorizontalMin = 0f;

    [SerializeField]
    private float _pushHorizontalMax = 0.5f;

    [SerializeField]
    private float _pushVerticalMin = 0f;

    [SerializeField]
    private float _pushVerticalMax = 0.4375f;

    /// <summary>
    /// The default is 1 second.
    /// </summary>
    [SerializeField]
    private float _pushWaitTime = 1f;

    [SerializeField]
    private int _walkAnimationOffsetY = 0;

    /// <summary>
    /// The default is 54.
    /// </summary>
    [SerializeField]
    private int _attackAnimationOffsetY = 54;

    [SerializeField]
    private float _attackKnockBackStrength = 1.0f;

    /// <summary>
    /// The default is 1.2; nothing here applies it to any speed.
    /// </summary>
    [SerializeField]
    private float _diagonalSpeedFactor = 1.20f;

    [SerializeField]
    private float _stairFadeInDelay = 0.2f;

    [SerializeField]
    private float _stairFadeInTime = 0.2f;

    [SerializeField]
    private float _doorFadeOutTime = 0.1f;

    [SerializeField]
    private float _doorFadeInTime = 0.3f;

    private Player()
    {
    }

    /// <summary>
    /// Gets the minimum pushing threshold.
    /// </summary>
    /// <value>
    /// The push threshold.
    /// </value>
    public float PushHorizontalMin
    {
      get { return _pushHorizontalMin; }
    }

    /// <summary>
    /// The squared forms let callers compare against squared distances without a square root.
    /// Example: a max of 0.5 gives 0.25, and 0.4375 gives about 0.1914.
    /// </summary>
    public float PushHorizontalMinSq
    {
      get { return _pushHorizontalMin * _pushHorizontalMin; }
    }

    /// <summary>
    /// Gets the maximum pushing threshold.
    /// </summary>
    /// <value>
    /// The max push threshold.
    /// </value>
    public float PushHorizontalMax
    {
      get { return _pushHorizontalMax; }
    }

    public float PushHorizontalMaxSq
    {
      get { return _pushHorizontalMax * _pushHorizontalMax; }
    }

    public float PushVerticalMin
    {
      get { return _pushVerticalMin; }
    }

    public float PushVerticalMinSq
    {
      get { return _pushVerticalMin * _pushVerticalMin; }
    }

    public float PushVerticalMax
    {
      get { return _pushVerticalMax; }
    }

    public float PushVerticalMaxSq
    {
      get { return _pushVerticalMax * _pushVerticalMax; }
    }

    /// <summary>
    /// Gets the time the player has to continously press player when fully against a pushable object.
    /// </summary>
    /// <value>
    /// The time in seconds.
    /// </value>
    public float PushWaitTime
    {
      get { return _pushWaitTime; }
    }

    /// <summary>
    /// Gets the walk animation offset y.
    /// </summary>
    /// <value>
    /// The walk animation offset y.
    /// </value>
    public int WalkAnimationOffsetY
    {
      get { return _walkAnimationOffsetY; }
    }
    
    /// <summary>
    /// Gets the attack animation offset y.
    /// </summary>
    /// <value>
    /// The offset.
    /// </value>
    public int AttackAnimationOffsetY
    {
      get { return _attackAnimationOffsetY; }
    }

    /// <summary>
    /// Gets the attack knock back strength.
    /// </summary>
    /// <value>
    /// The strength.
    /// </value>
    public float AttackKnockBackStrength
    {
      get { return _attackKnockBackStrength; }
    }

    /// <summary>
    /// Gets the diagonal speed factor.
    /// </summary>
    /// <value>
    /// The speed.
    /// </value>
    public float DiagonalSpeedFactor
    {
      get { return _diagonalSpeedFactor; }
    }

    /// <summary>
    /// Gets the length of time the player will be fading in after the room has loaded when walking up or down a staircase.
    /// </summary>
    /// <value>
    /// The time in seconds.
    /// </value>
    public float StairFadeInTime
    {
      get { return _stairFadeInTime; }
    }

    /// <summary>
    /// Gets the delay of time before the player will start fading in after the room has loaded when walking up or down a staircase.
    /// </summary>
    /// <value>
    /// The time in seconds.
    /// </value>
    public float StairFadeInDelay
    {
      get { return _stairFadeInDelay; }
    }

    /// <summary>
    /// Gets the length of the fade-out when the player is fading out while walking out the room via a door.
    /// </summary>
    /// <value>
    /// The fade out time.
    /// </value>
    public float DoorFadeOutTime
    {
      get { return _doorFadeOutTime; }
    }

    /// <summary>
    /// Gets the length of the fade-in of the player after spawning via a door having been knocked out of a room.
    /// </summary>
    /// <value>
    /// The fade in time.
    /// </value>
    public float DoorFadeInTime
    {
      get { return _doorFadeInTime; }
    }
  }
}
