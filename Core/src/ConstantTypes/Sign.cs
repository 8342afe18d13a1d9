using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// Collection of constants relating to the Sign class
  /// </summary>
  public class Sign : ScriptableObject
  {
    /// <summary>
    /// The default is 1.05 world units, just over one tile of size 1.
    /// </summary>
    [SerializeField]
    private float _activationRange = 1.05f;

    /// <summary>
    /// The default is a zero offset.
    /// </summary>
    [SerializeField]
    private Vector3 _speechBubbleOffset = Vector3.zero;

    /// <summary>
    /// The default is 0.6.
    /// </summary>
    [SerializeField]
    private float _activationSpread = 0.60f;

    /// <summary>
    /// Gets the visual cue's activation range.
    /// </summary>
    /// <value>
    /// The range in world units.
    /// </value>
    public float ActivationRange
    {
      get { return _activationRange; }
    }

    /// <summary>
    /// Gets the speech bubble's local offset.
    /// </summary>
    /// <value>
    /// The offset in world units.
    /// </value>
    public Vector3 SpeechBubbleOffset
    {
      get { return _speechBubbleOffset; }
    }

    /// <summary>
    /// Gets the spread decay of the message.
    /// </summary>
    public float ActivationSpread
    {
      get { return _activationSpread; }
    }
  }
}
