using UnityEngine;

/// <summary>
/// The in-game map of the floor's explored rooms, opened with the map button.
/// </summary>
public class Map : MonoBehaviour
{
	/// <summary>
	/// While set, the map does not open.
	/// </summary>
	public bool IsLocked { get; set; }
}
