using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// A collection of constants relating to the Tile class
  /// </summary>
  public class Tile : ScriptableObject
  {
    /// <summary>
    /// A single value backs Width, Height and Size, so tiles are always square.
    /// </summary>
    [SerializeField]
    private float _size = 1.0f;

    private Tile()
    {
    }

    /// <summary>
    /// The tile width constant.
    /// </summary>
    public float Width
    {
      get
      {
        return _size;
      }
    }

    /// <summary>
    /// The tile height constant.
    /// </summary>
    public float Height
    {
      get
      {
        return _size;
      }
    }

    /// <summary>
    /// The Tile size
    /// </summary>
    public float Size
    {
      get
      {
        return _size;
      }
    }
  }
}
