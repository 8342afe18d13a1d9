/*
 * One menu entry placed on a layer's grid at X, Y, carrying a command string that Function,
 * Increase and Decrease forward to the controller's static handlers. Selecting it plays its
 * sprites and enlarges it; unselecting pauses them and restores size and position.
 */
using UnityEngine;

public class MainMenuSelectable : MonoBehaviour
{
	public enum DisableMode
	{
		None,
		IfNoCards,
		IfNoGallery,
		IfNoTimes,
	}

	[SerializeField]
	int _x;
	[SerializeField]
	int _y;

	[SerializeField]
	string _command;

	[SerializeField]
	DisableMode _disableMode = DisableMode.None;

	public int X
	{
		get
		{
			return _x;
		}
	}

	public int Y
	{
		get
		{
			return _y;
		}
	}

	Vector3 startPosition;

	PackedSprite[] sprites;

	/// <summary>
	/// Must run before Select or Unselect, which use the sprites and start position it records.
	/// </summary>
	public void Begin()
	{
		startPosition = transform.localPosition;

		sprites = gameObject.GetComponentsInChildren<PackedSprite>();
		foreach(var sprite in sprites)
		{
			sprite.PlayAnim(0);
		}
		Unselect();
	}
	
	public void Tick()
	{
	}
	
	public void End()
	{
		transform.localPosition = startPosition;
	}

	public void Select()
	{
		foreach(var sprite in sprites)
		{
			sprite.PlayAnim(0);
		}
		
		transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		// Enlarged by a quarter and moved 0.2 along local z from where Begin found it.
		transform.localPosition = startPosition + new Vector3(0, 0, -0.2f);
	}
	
	public void Unselect()
	{
		foreach(var sprite in sprites)
		{
			sprite.PauseAnim();
		}

		transform.localScale = new Vector3(1, 1, 1);
		transform.localPosition = startPosition;
	}
	
	public void Function()
	{
		MainMenuController.RunCommand(_command);
	}

	public void Increase()
	{
		MainMenuController.Increase(_command);
	}

	public void Decrease()
	{
		MainMenuController.Decrease(_command);
	}

	public DisableMode Disable
	{
		get
		{
			return _disableMode;
		}
	}


}
