using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// Collection of constants relating to camera effects
  /// </summary>
  public class CameraEffects : ScriptableObject
  {
    /// <summary>
    /// The camera shake changes every this many ticks; the default is 2.
    /// </summary>
    [SerializeField]
    private int _shakeFrequency = 2;

    /// <summary>
    /// Gets the shake frequency.
    /// </summary>
    public int ShakeFrequency
    {
      get { return _shakeFrequency; }
    }
  }
}
