using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page of the pause menu, the counterpart of MainMenuLayer: it moves between its entries on
/// an X/Y grid and runs the selected entry's command.
/// </summary>
public class PauseMenuLayer : MonoBehaviour
{
	/// <summary>
	/// The pages, in the order of PauseMenuController's layers; _NUM means the menu is closed.
	/// </summary>
	public enum Layer
	{
		Start,
		Options,
		_NUM
	}

	PauseMenuObject[] layerObjects;
	[SerializeField]
	PauseMenuObject currentSelectable;
	/// <summary>
	/// Run on the Pause button: the first page resumes, the others go back to it.
	/// </summary>
	[SerializeField]
	string _escapeCommand = "resume";

	PauseMenuObject oldSelectable;

	bool waitForNeutral = false;

	float ignoreTime = 0;

	/// <summary>
	/// Picks the nearest entry by Manhattan distance on the pressed side; with none there,
	/// horizontal input adjusts the current entry, as the volume entries change.
	/// </summary>
	void MoveSelection(int dirX, int dirY)
	{
		int nearestDist = 100000;
		PauseMenuObject nearest = null;
		foreach(var entry in layerObjects)
		{
			int deltaX = entry.X - currentSelectable.X;
			int deltaY = entry.Y - currentSelectable.Y;
			if(entry != currentSelectable && ((dirX * deltaX > 0) || (dirY * deltaY > 0)) && Mathf.Abs(deltaX) + Mathf.Abs(deltaY) < nearestDist)
			{
				nearestDist = Mathf.Abs(deltaX) + Mathf.Abs(deltaY);
				nearest = entry;
			}
		}

		if(nearest != null)
		{
			currentSelectable.Unselect();
			currentSelectable = nearest;
			currentSelectable.Select();
		}
		else if(dirX > 0)
		{
			currentSelectable.Increase();
		}
		else if(dirX < 0)
		{
			currentSelectable.Decrease();
		}
		waitForNeutral = true;
	}

	/// <summary>
	/// The page's entries are those active as it begins: the console's buy entry has hidden
	/// itself elsewhere by then.
	/// </summary>
	public void Begin()
	{
		layerObjects = GetComponentsInChildren<PauseMenuObject>();
		foreach(var entry in layerObjects)
		{
			entry.Begin();
		}
		if(oldSelectable != null)
			currentSelectable = oldSelectable;
		currentSelectable.Select();
		// The press that opened this page is not read again.
		ignoreTime = 0.1f;
	}

	public void Tick()
	{
		if(ignoreTime > 0)
		{
			ignoreTime -= Time.fixedDeltaTime;
			return;
		}

		// On that console outside the editor, the raw joystick axes and, with them at rest, the
		// d-pad buttons 8 to 11 are read instead of the named axes, as the main menu reads them.
		bool pc = !IsOuya.WellIsIt || Application.isEditor;
		float x = UnityEngine.Input.GetAxisRaw(pc ? "Horizontal" : "Joy1 Axis 1");
		float y = UnityEngine.Input.GetAxisRaw(pc ? "Vertical" : "Joy1 Axis 2");
		if(!pc && Mathf.Abs(x) <= .3f && Mathf.Abs(y) <= .3f)
		{
			y = UnityEngine.Input.GetKey(KeyCode.Joystick1Button8) ? 1 : UnityEngine.Input.GetKey(KeyCode.Joystick1Button9) ? -1 : 0;
			x = y != 0 ? 0 : UnityEngine.Input.GetKey(KeyCode.Joystick1Button10) ? -1 : UnityEngine.Input.GetKey(KeyCode.Joystick1Button11) ? 1 : 0;
		}
		if(waitForNeutral)
		{
			waitForNeutral = Mathf.Abs(x) > .3f || Mathf.Abs(y) > .3f;
		}
		else if(Mathf.Abs(x) > .3f)
		{
			MoveSelection(x > 0 ? 1 : -1, 0);
		}
		else if(Mathf.Abs(y) > .3f)
		{
			MoveSelection(0, y > 0 ? 1 : -1);
		}

		if(UnityEngine.Input.GetButtonDown("MenuAccept") || UnityEngine.Input.GetButtonDown("Attack"))
		{
			currentSelectable.Function();
		}
	}

	public void End()
	{
		foreach(var entry in layerObjects)
		{
			entry.End();
		}
		oldSelectable = currentSelectable;
	}

	public void Escape()
	{
		PauseMenuController.RunCommand(_escapeCommand);
	}
}
