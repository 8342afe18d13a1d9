using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// Collection and constants relating to the PushBlock class
  /// </summary>
  public class PushBlock : Pushable
  {
    /// <summary>
    /// The default is a zero offset.
    /// </summary>
    [SerializeField]
    private Vector2 _meltOffset = Vector2.zero;

    [SerializeField]
    private float _destroyShakeStrength = 0.25f;

    /// <summary>
    /// The default is 0.5; how fast the camera shake of a destroyed block decays.
    /// </summary>
    [SerializeField]
    private float _destroyShakeNegation = 0.5f;

    public Vector2 MeltOffset
    {
      get { return _meltOffset; }
    }

    public float DestroyShakeStrength
    {
      get { return _destroyShakeStrength; }
    }

    public float DestroyShakeNegation
    {
      get { return _destroyShakeNegation; }
    }
  }
}
