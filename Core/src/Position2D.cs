using UnityEngine;
using Core;
using Core.Utility;

/// <summary>
/// Wrapper for unity objects that provides a useful set of methods for converting coordinates in 2D space to the 3D space used by unity.
/// Any object moved around the in-game should have this on it.
/// </summary>
[AddComponentMenu("Core/Position2D")]
public class Position2D : MonoBehaviour
{
  [SerializeField]
  private bool _autoDepth;
  /// <summary>
  /// When true, setting Position also sets z from y, so objects lower on screen sort in front.
  /// </summary>
  public bool AutoDepth
  {
    get { return _autoDepth; }
    set { _autoDepth = value; }
  }

  /// <summary>
  /// Gets the maximum render depth.
  /// </summary>
  /// <value>
  /// The maximum depth.
  /// </value>
  public static float MaxDepth
  {
    get
    {
      // Depth limits are fixed at plus or minus 300 and are not clamped anywhere here.
      return 300f;
    }
  }

  /// <summary>
  /// Gets the minimum render depth.
  /// </summary>
  /// <value>
  /// The minimum depth.
  /// </value>
  public static float MinDepth
  {
    get
    {
      return -300f;
    }
  }

  /// <summary>
  /// Gets or sets the position.
  /// </summary>
  /// <value>
  /// The position.
  /// </value>
  public Vector2 Position
  {
    get
    {
      // The 2D y axis points down and Unity's y points up, so y is negated both ways. Example: a
      // transform at (3, -5) reads as (3, 5).
      return new Vector2(transform.position.x, -transform.position.y);
    }
    set
    {
      if (AutoDepth)
      {
        // Auto depth sets z to -y, the same mapping as ToVector3WithAutoDepth. Example: (3, 5)
        // becomes (3, -5, -5).
        transform.position = new Vector3(value.x, -value.y, -value.y);
      }
      else
      {
        transform.position = new Vector3(value.x, -value.y, transform.position.z);
      }
    }
  }

  /// <summary>
  /// Gets or sets the Tile Position.
  /// </summary>
  /// <value>
  /// The position.
  /// </value>
  public Point TilePosition
  {
    get
    {
      return Core.Utility.Position.ToTilePosition(Position);
    }
    set
    {
      Position = Core.Utility.Position.ToWorldPosition(value);
    }
  }

  /// <summary>
  /// Gets or sets the depth.
  /// </summary>
  /// <value>
  /// The depth.
  /// </value>
  public float Depth
  {
    get
    {
      // Depth is stored as -z, so a larger depth means a smaller z.
      return -transform.position.z;
    }
    set
    {
      var temp = transform.position;
      temp.z = -value;
      transform.position = temp;
    }
  }

  /// <summary>
  /// Returns y unchanged, which matches the depth auto-depth mode gives a position.
  /// </summary>
  public static float GetDepth(Vector2 position)
  {
    return position.y;
  }

  /// <summary>
  /// Maps a 2D position to a 3D position where the depth is zero.
  /// </summary>
  /// <param name="position2D">
	/// A 2D position.
	/// </param>
  /// <returns>
	/// A 3D position.
  /// </returns>
  public static Vector3 ToVector3(Vector2 position2D)
  {
    return ToVector3(position2D, 0);
  }

  /// <summary>
  /// Maps a 2D position to a 3D position with a given depth.
  /// </summary>
  /// <param name="position2D">
  /// A 2D position.
  /// </param>
  /// <param name="depth">
  /// A depth.
  /// </param>
  /// <returns>
  /// A 3D position.
  /// </returns>
  public static Vector3 ToVector3(Vector2 position2D, float depth)
  {
    // Example: position (2, 4) with depth 1 gives (2, -4, -1).
    return new Vector3(position2D.x, -position2D.y, -depth);
  }

  /// <summary>
  /// Maps a 2D position to a 3D position with the depth being the 2D y coordinate.
  /// </summary>
  /// <param name="position2D">
  /// A 2D position.
  /// </param>
  /// <returns>
  /// A 3D position.
  /// </returns>
  public static Vector3 ToVector3WithAutoDepth(Vector2 position2D)
  {
    return new Vector3(position2D.x, -position2D.y, -position2D.y);
  }

  /// <summary>
  /// Maps a 3D position to a 2D position, effectively removing the depth.
  /// </summary>
  /// <param name="position3D">
  /// A 3D position.
  /// </param>
  /// <returns>
  /// A 2D position.
  /// </returns>
  public static Vector2 FromVector3(Vector3 position3D)
  {
    return new Vector2(position3D.x, -position3D.y);
  }

  /// <summary>
  /// Maps a 2D position to a 3D position following Core's standards.
  /// Sets the transform's position to the new position.
  /// </summary>
  /// <param name="target">
  /// Transform of the object to update the position for.
  /// </param>
  /// <param name="position">
  /// The 2D position.
  /// </param>
  /// <param name="depth">
  /// The depth.
  /// </param>
  public static void Set2DPosition(Transform target, Vector2 position, float depth)
  {
    target.position = ToVector3(position, depth);
  }

  /// <summary>
  /// Maps a 2D position to a 3D position following Core's standards.
  /// Sets the transform's position to the new position.
  /// </summary>
  /// <param name="target">
  /// Transform of the object to update the position for.
  /// </param>
  /// <param name="tilePosition">
  /// The tile position.
  /// </param>
  /// <param name="depth">
  /// The depth.
  /// </param>
  public static void Set2DPosition(Transform target, Point tilePosition, float depth)
  {
    target.position = ToVector3(Core.Utility.Position.ToWorldPosition(tilePosition), depth);
  }

  /// <summary>
  /// Maps a 2D position to a 3D position following Core's standards using the 2D position's y-coordinate as the z-coordinate.
  /// Sets the transform's position to the new position.
  /// </summary>
  /// <param name="target">
  /// Transform of the object to update the position for.
  /// </param>
  /// <param name="position">
  /// The 2D position.
  /// </param>
  public static void Set2DPositionAutoDepth(Transform target, Vector2 position)
  {
    target.position = ToVector3WithAutoDepth(position);
  }

  /// <summary>
  /// Maps a 2D position to a 3D position following Core's standards using the 2D position's y-coordinate as the z-coordinate.
  /// Sets the transform's position to the new position.
  /// </summary>
  /// <param name="target">
  /// Transform of the object to update the position for.
  /// </param>
  /// <param name="tilePosition">
  /// The tile position.
  /// </param>
  public static void Set2DPositionAutoDepth(Transform target, Point tilePosition)
  {
    target.position = ToVector3WithAutoDepth(Core.Utility.Position.ToWorldPosition(tilePosition));
  }

  /// <summary>
  /// Maps a 2D position to a 3D position following Core's standards.
  /// Sets the transform's position to the new position, keeping the same z-coordinate.
  /// </summary>
  /// <param name="target">
  /// Transform of the object to update the position for.
  /// </param>
  /// <param name="position">
  /// The 2D position.
  /// </param>
  public static void Set2DPositionNoDepthChange(Transform target, Vector2 position)
  {
    // The current depth is -z, and Set2DPosition negates it back, so z stays the same.
    Set2DPosition(target, position, -target.position.z);
  }

  /// <summary>
  /// Maps a 2D position to a 3D position following Core's standards.
  /// Sets the transform's position to the new position, keeping the same z-coordinate.
  /// </summary>
  /// <param name="target">
  /// Transform of the object to update the position for.
  /// </param>
  /// <param name="tilePosition">
  /// The tile position.
  /// </param>
  public static void Set2DPositionNoDepthChange(Transform target, Point tilePosition)
  {
    Set2DPosition(target, tilePosition, -target.position.z);
  }

  /// <summary>
  /// Sets the depth of the 3D transform to conform to the Core coordinate system.
  /// </summary>
  /// <param name="target">
  /// The thransform's z-coordinate should be changed.
  /// </param>
  /// <param name="depth">
  /// The new depth after the set is performed.
  /// </param>
  public static void SetDepth(Transform target, float depth)
  {
    var temp = target.position;
    temp.z = -depth;
    target.position = temp;
  }
}
