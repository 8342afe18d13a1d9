using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// Collection of Constants relating to the Crystal class
  /// </summary>
  public class Crystal : ScriptableObject
  {
    /// <summary>
    /// The animation runs between MinActiveFPS and MaxActiveFPS, 10 to 20 by default. Nothing here
    /// checks that the minimum stays below the maximum.
    /// </summary>
    [SerializeField]
    private float _maxActiveFPS = 20f;

    [SerializeField]
    private float _minActiveFPS = 10f;

    /// <summary>
    /// The default is a zero offset.
    /// </summary>
    [SerializeField]
    private Vector2 _feetOffset = Vector2.zero;

    private Crystal()
    {
    }

    /// <summary>
    /// Gets the maximum FPS of the crystals's animation when the player has just thrown an ice ball.
    /// </summary>
    /// <value>
    /// FPS.
    /// </value>
    public float MaxActiveFPS
    {
      get { return _maxActiveFPS; }
    }

    /// <summary>
    /// Gets the minimum FPS of the crystal's animation.
    /// </summary>
    /// <value>
    /// The FPS.
    /// </value>
    public float MinActiveFPS
    {
      get { return _minActiveFPS; }
    }

    /// <summary>
    /// Gets the feet offset of the crystal.
    /// </summary>
    /// <value>
    /// The offset.
    /// </value>
    public Vector2 FeetOffset
    {
      get { return _feetOffset; }
    }
  }
}
