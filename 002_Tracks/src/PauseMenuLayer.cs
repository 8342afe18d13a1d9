using UnityEngine;

/// <summary>
/// One page of the pause menu: it moves between its entries on an X/Y grid and runs the selected
/// entry's command.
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

	public void Begin()
	{
		throw new System.NotImplementedException();
	}

	public void Tick()
	{
		throw new System.NotImplementedException();
	}

	public void End()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The Pause button while this page is open.
	/// </summary>
	public void Escape()
	{
		throw new System.NotImplementedException();
	}
}
