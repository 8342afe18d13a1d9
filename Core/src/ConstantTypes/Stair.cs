using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// A Collection of Constants relating to the Stair class
  /// </summary>
  public class Stair : ScriptableObject
  {
    /// <summary>
    /// Both offsets default to zero, which puts the exit on the stair tile itself.
    /// </summary>
    [SerializeField]
    private Vector2 _stairUpExitOffset = Vector2.zero;

    [SerializeField]
    private Vector2 _stairDownExitOffset = Vector2.zero;

    /// <summary>
    /// Offset relative to Up stair tile.
    /// </summary>
    public Vector2 StairUpExitOffset
    {
      get { return _stairUpExitOffset; }
    }

    /// <summary>
    /// Offset relative to Down stair tile.
    /// </summary>
    public Vector2 StairDownExitOffset
    {
      get { return _stairDownExitOffset; }
    }
  }
}
