/*
 * Runs the main menu: a set of layers, each a screen of selectable entries, of which at most one
 * is shown and ticked at a time. The Layer setter ends and hides the old layer, then shows and
 * begins the new one; Update ticks it once the one-frame Intro coroutine has finished. Selectables
 * call the static RunCommand, which reaches the live menu through the static instance set in
 * Awake. The gallery, cards and times screens temporarily replace the current layer and hand back
 * a callback that shows and begins that same layer again.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class MainMenuController : MonoBehaviour
{
	[SerializeField]
	MainMenuLayer[] layers;
	[SerializeField]
	MainMenuGalleryScreen _gallery;
	[SerializeField]
	MainMenuCardScreen _cards;
	[SerializeField]
	MainMenuTimesScreen _times;

	
	/// <summary>
	/// Set in Start and cleared by Intro one frame later; while it is set, Update does not tick the
	/// layer.
	/// </summary>
	bool isIntroing;
	
	/// <summary>
	/// _NUM means no layer is shown; Awake replaces it with Start.
	/// </summary>
	MainMenuLayer.Layer currentLayer = MainMenuLayer.Layer._NUM;
	public MainMenuLayer.Layer Layer
	{
		get
		{
			return currentLayer;
		}
		set
		{
			// The old layer is ended before it is hidden, and the new one is shown before Begin,
			// so its selectables are active when they are set up.
			if(currentLayer != MainMenuLayer.Layer._NUM)
			{
				ActualLayer.End();
				ActualLayer.gameObject.SetActiveRecursively(false);
			}
			currentLayer = value;
			if(currentLayer != MainMenuLayer.Layer._NUM)
			{
				ActualLayer.gameObject.SetActiveRecursively(true);
				ActualLayer.Begin(this);
			}
		}
	}

	public MainMenuLayer ActualLayer
	{
		get
		{
			// Indexes by enum value, so the layers array must list layers in the enum's order:
			// Start at 0, Select at 1, and so on.
			return layers[(int)currentLayer];
		}
	}

	/// <summary>
	/// Set in Awake; the static RunCommand reaches the live menu through it.
	/// </summary>
	static MainMenuController instance = null;

	void Awake()
	{
		instance = this;
		// Every layer starts hidden, so only the one chosen by the Layer setter is shown.
		foreach(var layer in layers)
			layer.gameObject.SetActiveRecursively(false);
		Layer = MainMenuLayer.Layer.Start;
	}

	void Start()
	{
		isIntroing = true;
		StartCoroutine(Intro());
	}
	
	GameObject allBackground;
	GameObject AllBackground
	{
		get
		{
			// Looked up once and cached; the Find runs again only if the object is gone or was
			// never found.
			if(allBackground == null)
			{
				allBackground = GameObject.Find("All");
			}
			return allBackground;
		}
	}
	
	GameObject cameraOverlay;
	GameObject CameraOverlay
	{
		get
		{
			if(cameraOverlay == null)
			{
				GameObject camera = GameObject.Find("Camera");
				Transform trans = camera.transform.Find("Overlay");
				// If the camera has no Overlay child, the field stays null and the search repeats
				// on the next access.
				if(trans != null)
				{
					cameraOverlay = trans.gameObject;
				}
			}
			return cameraOverlay;
		}
	}

	bool ShowBackground
	{
		set
		{
			Core.Utility.Misc.SetActiveRecursively(AllBackground, value);
			var background = CameraOverlay;
			if(background != null)
			{
				Core.Utility.Misc.SetActiveRecursively(background, value);
			}
		}
		get
		{
			return AllBackground.active;
		}
	}

	public IEnumerator Intro()
	{
		yield return null;
		
		isIntroing = false;
	}
		
	
	void Update()
	{
		// Input is ignored until the Intro coroutine has let one frame pass.
		if(isIntroing)
			return;
		
		if(currentLayer != MainMenuLayer.Layer._NUM)
		{
			layers[(int)currentLayer].Tick();
		}
	}


	SelectSaveLayer.SaveFileCheck GetCurrentQuickProfile()
	{
		ProfileManager profileManager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();
		SelectSaveLayer.SaveFileCheck fileCheck;
		profileManager.ProFileInterface.FastCheck(new Profile(ProfileManager.SelectedSaveIndex, profileManager.GlobalProfile), out fileCheck);
		return fileCheck;
	}

	GlobalProfile GetCurrentGlobalProfile()
	{
		ProfileManager profileManager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();
		return profileManager.GlobalProfile;
	}

	/// <summary>
	/// Returns true when the selectable must be hidden for the current global profile;
	/// DisableMode.None and any unhandled mode keep it shown.
	/// </summary>
	public bool CheckMenuSelectableForDisable(MainMenuSelectable selectable)
	{
		if(selectable.Disable == MainMenuSelectable.DisableMode.IfNoCards)
		{
			return GetCurrentGlobalProfile().OwnedCards.Count == 0;
		}
		else if(selectable.Disable == MainMenuSelectable.DisableMode.IfNoGallery)
		{
			return !GetCurrentGlobalProfile().UnlockedGallery;
		}
		else if(selectable.Disable == MainMenuSelectable.DisableMode.IfNoTimes)
		{
			return !GetCurrentGlobalProfile().HasTimes;
		}
		return false;
	}

	void ShowGallery()
	{
		// The layer is ended and hidden, but currentLayer is kept so GalleryDone can show and
		// begin the same layer again.
		ActualLayer.End();
		Core.Utility.Misc.SetActiveRecursively(ActualLayer.gameObject, false);
		// Only the gallery hides the backdrop and camera overlay; GalleryDone turns them back on,
		// while the cards and times screens leave them alone.
		ShowBackground = false;
		_gallery.Activate(GalleryDone);
	}
	
	void GalleryDone()
	{
		ShowBackground = true;
		Core.Utility.Misc.SetActiveRecursively(ActualLayer.gameObject, true);
		ActualLayer.Begin(this);
		
	}

	void ShowCards()
	{
		ActualLayer.End();
		Core.Utility.Misc.SetActiveRecursively(ActualLayer.gameObject, false);
		var profile = GetCurrentGlobalProfile();
		_cards.Activate(profile.OwnedCards, CardsDone);
	}
	
	void CardsDone()
	{
		Core.Utility.Misc.SetActiveRecursively(ActualLayer.gameObject, true);
		ActualLayer.Begin(this);
	}

	
	void ShowTimes()
	{
		ActualLayer.End();
		Core.Utility.Misc.SetActiveRecursively(ActualLayer.gameObject, false);
		var profile = GetCurrentGlobalProfile();
		_times.Activate(profile, TimesDone);
	}
	
	void TimesDone()
	{
		Core.Utility.Misc.SetActiveRecursively(ActualLayer.gameObject, true);
		ActualLayer.Begin(this);
	}
	

	public static void RunCommand(string command)
	{
		// Commands are words separated by single spaces: the first picks the action, and the
		// second, where used, is its argument, as in "select 2" or "goto Options".
		string[] split = command.Split(' ');
		switch(split[0].Trim())
		{
		case "buy":
		{
			OuyaIAP.BuyIttleDew(false);
			break;
		}
		case "select":
			
			// Stores the slot number and then runs the start path, so "select 2" loads slot 2.
			ProfileManager.SelectedSaveIndex = int.Parse(split[1]);
			RunCommand("start");
			
			break;
			
		case "goto":
			
			// The argument must match a Layer name exactly, such as Options; anything else makes
			// Enum.Parse throw.
			instance.Layer = (MainMenuLayer.Layer)System.Enum.Parse(typeof (MainMenuLayer.Layer), split[1].Trim());
			break;
		
		case "start":
			
			// Clears Load.Path and restarts the profile manager before the Load scene is loaded;
			// the two menu ambience objects are destroyed here, unlike in "custom".
			Load.Path = null;
			GameObject.Find("Profile Manager").GetComponent<ProfileManager>().Restart();

			GameObject.Destroy(GameObject.Find("IntroAmbiance"));
			GameObject.Destroy(GameObject.Find("Menu_Screen_Ambience_Loop"));

			Application.LoadLevel("Load");
			break;
			
		case "quit":
			
			Application.Quit();
			break;
			
		case "delete":
		{
			ProfileManager profileManager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();
			// Deletes the slot given by the argument, then redraws the save displays so the
			// emptied slot shows as such.
			profileManager.ProFileInterface.Delete(new Profile(int.Parse(split[1]), profileManager.GlobalProfile));
	
			
			// Depends on the Select layer's slot holding the SelectSaveLayer; any other layer there
			// gives null and throws on CheckSaves.
			var selectSaveLayer = (instance.layers[(int)MainMenuLayer.Layer.Select] as SelectSaveLayer);
			selectSaveLayer.CheckSaves();
			break;
		}
		
		case "custom":
			
			// Same as "start", except that the ambience objects are left in place.
			Load.Path = null;
			GameObject.Find("Profile Manager").GetComponent<ProfileManager>().Restart();
			Application.LoadLevel("Load");
			break;
			
		case "time":
		{
			ProfileManager profileManager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();
			profileManager.GlobalProfile.DisplayTime = !profileManager.GlobalProfile.DisplayTime;
			break;
		}

		// Accepting these does nothing; their values change through Increase and Decrease when the
		// entry is pushed sideways.
		case "sound":
		case "music":
			break;

		case "gallery":
		{
			instance.ShowGallery();
			break;
		}
		case "cards":
		{
			instance.ShowCards();
			break;
		}
		case "times":
		{
			instance.ShowTimes();
			break;
		}
		default:
			Debug.Log(string.Format("Function: \"{0}\" is not yet implemented.", command));
			break;
		}
	}

	/// <summary>
	/// Reached when a selectable with no neighbour to its right gets a rightward push; each call
	/// adds 0.1 to the sound or music multiplier, and other commands are ignored.
	/// </summary>
	public static void Increase(string command)
	{
		string[] split = command.Split(' ');
		switch(split[0].Trim())
		{
		case "sound":
			AudioManager.SoundMultiplier += 0.1f;
			break;
		case "music":
			MusicPlayer.MusicMultiplier += .1f;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Mirror of Increase for leftward pushes, subtracting 0.1 per call.
	/// </summary>
	public static void Decrease(string command)
	{
		string[] split = command.Split(' ');
		switch(split[0].Trim())
		{
		case "sound":
			AudioManager.SoundMultiplier -= 0.1f;
			break;
		case "music":
			MusicPlayer.MusicMultiplier -= .1f;
			break;
		default:
			break;
		}
	}
}
