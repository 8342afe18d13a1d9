/*
 * Base for one menu screen: it collects its child selectables on Awake and, on Begin, keeps those
 * the controller does not disable. Each Tick reads directional input and moves the highlight to
 * the nearest entry in that direction, or nudges the current entry's value when none lies that
 * way. Accept runs the entry's command. End stores the highlighted entry so the next Begin
 * restores it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuLayer : MonoBehaviour
{
	public enum Layer
	{
		Start,
		Select,
		Options,
		Extras,
		Cards,
		Times,
		_NUM
	}

	MainMenuSelectable[] layerObjects;
	List<MainMenuSelectable> activeObjects = new List<MainMenuSelectable>();
	[SerializeField]
	MainMenuSelectable currentSelectable;

	MainMenuSelectable oldSelectable;

	bool waitForNeutral = false;

	float ignoreTime = 0;
	

	/// <summary>
	/// Picks the entry with the smallest X plus Y distance among those lying strictly ahead on the
	/// pushed axis. From (0,0) pushing right, (2,0) at distance 2 beats (1,3) at distance 4, while
	/// (0,1) is never a candidate.
	/// </summary>
	void MoveSelection(int dirX, int dirY)
	{
		int curX = currentSelectable.X;
		int curY = currentSelectable.Y;
		
		
		int nearestDist = 100000;
		MainMenuSelectable nearest = null;
		foreach(var selectable in activeObjects)
		{
			if(selectable == currentSelectable)
				continue;
			
			int deltaX = selectable.X - curX;
			int deltaY = selectable.Y - curY;
			
			if( (dirX * deltaX > 0) || (dirY * deltaY > 0))
			{
				int deltaDist = Mathf.Abs(deltaX) + Mathf.Abs(deltaY);
				if(deltaDist < nearestDist || nearest == null)
				{
					nearestDist = deltaDist;
					nearest = selectable;
				}
			}
		}
		
		if(nearest != null)
		{
			currentSelectable.Unselect();
			currentSelectable = nearest;
			currentSelectable.Select();
			
			// Further moves wait until the stick returns to centre, so one push moves one step.
			waitForNeutral = true;
			
			MenuSounds.Play(MenuSounds.BrowseSound);
			
		}
		else if(currentSelectable != null)
		{
			// With no neighbour that way, a sideways push adjusts the current entry instead, which
			// is how the sound and music entries change.
			if(dirX > 0)
			{
				currentSelectable.Increase();

				waitForNeutral = true;
				
				MenuSounds.Play(MenuSounds.BrowseSound);
			}
			else if(dirX < 0)
			{
				currentSelectable.Decrease();

				waitForNeutral = true;
				
				MenuSounds.Play(MenuSounds.BrowseSound);
			}
		}
	}

	void Awake()
	{
		layerObjects = GetComponentsInChildren<MainMenuSelectable>();
	}

	public virtual void Begin(MainMenuController controller)
	{
		activeObjects.Clear();
		foreach(var selectable in layerObjects)
		{
			if(!controller.CheckMenuSelectableForDisable(selectable))
			{
				selectable.Begin();
				activeObjects.Add(selectable);
			}
			else
			{
				selectable.gameObject.SetActiveRecursively(false);
			}
		}

		// Returning to a layer restores the entry selected when it was last ended; the first time,
		// the serialized entry is used.
		if(oldSelectable != null)
			currentSelectable = oldSelectable;
		currentSelectable.Select();
		// Input is swallowed for a short moment after the layer begins, counted down in Tick.
		ignoreTime = 0.1f;
	}

	public virtual void Tick()
	{
		if(currentSelectable == null)
			return;
		
		if(ignoreTime > 0)
		{
			ignoreTime -= Time.fixedDeltaTime;
			return;
		}

		

		if(!waitForNeutral)
		{
			int dirX = 0;
			int dirY = 0;

			


			// Only one direction is taken per check, horizontal before vertical; on
			// IsOuya.WellIsIt outside the editor, the Joy1 axes are read and buttons 8 to 11 also
			// count as directions.
			if(!IsOuya.WellIsIt || Application.isEditor)
			{
				
				if(UnityEngine.Input.GetAxisRaw("Horizontal") < -.3f)
				{
					dirX = -1;
				}
				else if(UnityEngine.Input.GetAxisRaw("Horizontal") > .3f)
				{
					dirX = 1;
				}
				else if(UnityEngine.Input.GetAxisRaw("Vertical") < -.3f)
				{
					dirY = -1;
				}
				else if(UnityEngine.Input.GetAxisRaw("Vertical") > .3f)
				{
					dirY = 1;
				}
			}
			else
			{
				if(UnityEngine.Input.GetAxisRaw("Joy1 Axis 1") < -.3f)
				{
					dirX = -1;
				}
				else if(UnityEngine.Input.GetAxisRaw("Joy1 Axis 1") > .3f)
				{
					dirX = 1;
				}
				else if(UnityEngine.Input.GetAxisRaw("Joy1 Axis 2") < -.3f)
				{
					dirY = -1;
				}
				else if(UnityEngine.Input.GetAxisRaw("Joy1 Axis 2") > .3f)
				{
					dirY = 1;
				}
					
				else if(UnityEngine.Input.GetKey(KeyCode.Joystick1Button8))
				{
					dirY = 1;
				}
				else if(UnityEngine.Input.GetKey(KeyCode.Joystick1Button9))
				{
					dirY = -1;
				}
				else if(UnityEngine.Input.GetKey(KeyCode.Joystick1Button10))
				{
					dirX = -1;
				}
				else if(UnityEngine.Input.GetKey(KeyCode.Joystick1Button11))
				{
					dirX = 1;
				}
			}

			

			
			if(dirX != 0 || dirY != 0)
			{
				MoveSelection(dirX, dirY);
			}
		}
		else
		{
			
			if(!IsOuya.WellIsIt || Application.isEditor)
			{
				if(Mathf.Abs(UnityEngine.Input.GetAxisRaw("Horizontal")) <= .3f &&
				   Mathf.Abs(UnityEngine.Input.GetAxisRaw("Vertical")) <= .3f)
				{
					waitForNeutral = false;
				}
			}
			else
			{
				if(Mathf.Abs(UnityEngine.Input.GetAxisRaw("Joy1 Axis 1")) <= .3f &&
				   Mathf.Abs(UnityEngine.Input.GetAxisRaw("Joy1 Axis 2")) <= .3f &&
				   !UnityEngine.Input.GetKey(KeyCode.Joystick1Button8) &&
				   !UnityEngine.Input.GetKey(KeyCode.Joystick1Button9) &&
				   !UnityEngine.Input.GetKey(KeyCode.Joystick1Button10) &&
				   !UnityEngine.Input.GetKey(KeyCode.Joystick1Button11))
				{
					waitForNeutral = false;
				}
			}
		}
		
		if(UnityEngine.Input.GetButtonDown("MenuAccept") || UnityEngine.Input.GetButtonDown("Attack"))
		{
			currentSelectable.Function();
			MenuSounds.Play(MenuSounds.ProgressSound);
		}
		
		
		
		foreach(var selectable in activeObjects)
		{
			selectable.Tick();
		}
	}	

	public virtual void End()
	{
		foreach(var selectable in activeObjects)
		{
			selectable.End();
		}

		activeObjects.Clear();

		// Remembered for the next Begin; clearing currentSelectable makes Tick return at once
		// while the layer is ended.
		oldSelectable = currentSelectable;
		currentSelectable = null;
	}
	

}
