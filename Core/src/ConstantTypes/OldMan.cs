using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// Collection of contastants relating to the OldMan class
  /// </summary>
  public class OldMan : ScriptableObject
  {
    /// <summary>
    /// The offsets are Vector3 fields initialized from Vector2.zero, which converts to a Vector3
    /// with z of 0.
    /// </summary>
    [SerializeField]
    private Vector3 _speechBubbleOffset = Vector2.zero;

    [SerializeField]
    private float _burnTimeBeforeImminentDeath = 3.0f;

    [SerializeField]
    private Vector3 _explosionOffset = Vector2.zero;

    [SerializeField]
    private float _freezeTime = 4f;

    /// <summary>
    /// With the defaults, shaking starts at 0.75 * 4 s = 3 s into the 4 s freeze.
    /// </summary>
    [SerializeField]
    private float _freezeShakeStartFraction = 0.75f;

    /// <summary>
    /// The default is 50, the height reached over FlyTime of 0.3 s.
    /// </summary>
    [SerializeField]
    private float _flyHeight = 50f;

    [SerializeField]
    private float _flyTime = 0.3f;

    /// <summary>
    /// Gets the local speech bubble offset for the burning icon.
    /// </summary>
    /// <value>
    /// The offset in world units.
    /// </value>
    public Vector3 SpeechBubbleOffset
    {
      get { return _speechBubbleOffset; }
    }
    
    /// <summary>
    /// Gets the amount of time before the burning icon starts flashing.
    /// </summary>
    /// <value>
    /// Time in seconds.
    /// </value>
    public float BurnTimeBeforeImminentDeath
    {
      get { return _burnTimeBeforeImminentDeath; }
    }

    /// <summary>
    /// Gets the explosion offset.
    /// </summary>
    /// <value>
    /// The offset.
    /// </value>
    public Vector3 ExplosionOffset
    {
      get { return _explosionOffset; }
    }
    
    /// <summary>
    /// Gets the time an old man is frozen before it flys away.
    /// </summary>
    public float FreezeTime
    {
      get { return _freezeTime; }
    }
    
    /// <summary>
    /// Gets the point in time when the shaking starts in fractions.
    /// </summary>
    public float FreezeShakeStartFraction
    {
      get { return _freezeShakeStartFraction; }
    }

    /// <summary>
    /// Gets the height of which the old man will fly After he's flying.
    /// </summary>
    public float FlyHeight
    {
      get { return _flyHeight; }
    }
    
    /// <summary>
    /// Gets the time the old man will fly away after he's frozen.
    /// </summary>
    public float FlyTime
    {
      get { return _flyTime; }
    }
  }
}
