using UnityEngine;

/// <summary>
/// An entry of the pause menu placed at grid cell (X,Y) whose command string is sent to
/// PauseMenuController.
/// </summary>
public class PauseMenuObject : MonoBehaviour
{
}
