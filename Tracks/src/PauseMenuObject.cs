using UnityEngine;

/// <summary>
/// An entry of the pause menu, the counterpart of MainMenuSelectable: placed at grid cell (X,Y),
/// its command string goes to PauseMenuController.
/// </summary>
public class PauseMenuObject : MonoBehaviour
{
	[SerializeField]
	int _x;
	[SerializeField]
	int _y;

	[SerializeField]
	string _command;

	public int X
	{
		get { return _x; }
	}

	public int Y
	{
		get { return _y; }
	}

	Vector3 startPosition;

	/// <summary>
	/// The rest position is captured here, so Select is relative to where the entry sits when the
	/// page begins.
	/// </summary>
	public void Begin()
	{
		startPosition = transform.localPosition;
		Unselect();
	}

	public void End()
	{
		Unselect();
	}

	/// <summary>
	/// The selected entry is enlarged by 25% and moved toward the camera.
	/// </summary>
	public void Select()
	{
		transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		transform.localPosition = startPosition + new Vector3(0, 0, -0.2f);
	}

	public void Unselect()
	{
		transform.localScale = new Vector3(1, 1, 1);
		transform.localPosition = startPosition;
	}

	public void Function()
	{
		PauseMenuController.RunCommand(_command);
	}

	public void Increase()
	{
		PauseMenuController.Increase(_command);
	}

	public void Decrease()
	{
		PauseMenuController.Decrease(_command);
	}
}
