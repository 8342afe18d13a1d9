/*
 * Runs the in-game pause menu through one static instance that owns a set of layers indexed by the
 * Layer enum, where _NUM means no layer is open. Update opens the menu from pause input when no
 * lock id is held and input is on the Game layer. While a layer is open, Update forwards Escape or
 * Tick to that layer. The static Show, Hide and Reset switch both the Pauser state and the open
 * layer, and RunCommand, Increase and Decrease dispatch on the first word of a command string.
 * Every static member except the lock list uses instance, so Awake must have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Coroutines;
using ManagedSteam;

public class PauseMenuController : MonoBehaviour, OuyaSDK.IPauseListener
{
    [SerializeField] PauseMenuLayer[] layers;
    /// <summary>
    /// _NUM doubles as "nothing open"; ActualLayer casts the enum to an index, so the layers array
    /// must be ordered like the enum.
    /// </summary>
    PauseMenuLayer.Layer currentLayer = PauseMenuLayer.Layer._NUM;
    static PauseMenuController instance = null;

    [SerializeField] CardInfoScreen _cardScreen;
	[SerializeField] TextMesh _textMesh;
	float leftCounter = 0f;
	
	public PauseMenuLayer.Layer Layer
	{
		get
		{
			return currentLayer;
		}
		set
		{
			// Switching ends and hides the old layer before the new one is shown and begun;
			// assigning _NUM only closes the current one.
			if (currentLayer != PauseMenuLayer.Layer._NUM)
			{
				ActualLayer.End();
				ActualLayer.gameObject.SetActiveRecursively(false);
			}
			currentLayer = value;
			if (currentLayer != PauseMenuLayer.Layer._NUM)
			{
				ActualLayer.gameObject.SetActiveRecursively(true);
				ActualLayer.Begin();
			}
		}
	}
	
	public PauseMenuLayer ActualLayer
	{
		get
		{
			return layers[(int)currentLayer];
		}
	}
	
	public static bool JustLeftPauseMenu
	{
		get
		{
			// Stays true briefly after Hide or Reset set leftCounter to 0.1, while Update counts
			// it down.
			return instance.leftCounter > 0f;
		}
	}
	
	public static bool IsShowing { get; private set; }
	private static bool CanPause
	{
		get
		{
			return deactivatePause.Count == 0;
		}
	}
	/// <summary>
	/// Pausing is allowed only while this list is empty; an id is stored once, so a single
	/// UnlockPausing call releases it however often it was locked.
	/// </summary>
	private static List<string> deactivatePause = new List<string>();
	
	public static void LockPausing(string id)
	{
		if(deactivatePause.Contains(id))
			return;
		deactivatePause.Add(id);
	}
	
	public static void UnlockPausing(string id)
	{
		if(deactivatePause.Contains(id))
			deactivatePause.Remove(id);
	}
	
	void Awake()
	{
		if(IsOuya.WellIsIt)
			OuyaSDK.registerPauseListener(this);
		// currentLayer already starts at _NUM, so this assignment neither ends nor opens a layer.
		Layer = PauseMenuLayer.Layer._NUM;

		instance = this;
        _cardScreen.Deactivate();
		
		if (Steamworks.SteamInterface != null)
		{
			Steamworks.SteamInterface.Friends.GameOverlayActivated += OverlayToggle;
		}
		else
		{
			Debug.Log("Steamworks isn't loaded.");
		}
		
		// The list is static and outlives this component, so locks registered before this Awake
		// are dropped here.
		deactivatePause.Clear();		
	}

    void OnDestroy()
    {
        if (IsOuya.WellIsIt)
            OuyaSDK.unregisterPauseListener(this);
    }

    bool SteamOverlayPause { get; set; }
	void OverlayToggle(ManagedSteam.CallbackStructures.GameOverlayActivated value)
	{
		// Only activation is recorded; Update reads the flag once and clears it at the end of the
		// same frame.
		if (value.Active)
		{
			SteamOverlayPause = true;
		}
	}
	
	public static void Show()
	{
		IsShowing = true;
		
		Pauser.PauseMenu();
		
	    instance.Layer = PauseMenuLayer.Layer.Start;

        instance._cardScreen.Deactivate();

		Services.HUD.ShowCoinPause();
	}
	
	public static void Hide()
	{
		IsShowing = false;
		
        instance.Layer = PauseMenuLayer.Layer._NUM;
		// Update subtracts Time.fixedDeltaTime from this each frame, so with a step of 0.02 it
		// stays positive for about five frames.
		instance.leftCounter = 0.1f;
		
		Pauser.Game();
		
		Services.HUD.HideCoinPause();
	}

	public static void Reset()
    {
        // When the player ignores room restarts, the menu stays open and nothing changes.
        if (Services.Player.IgnoreRestartRoom)
        {
            return;
        }
		IsShowing = false;

        instance.Layer = PauseMenuLayer.Layer._NUM;
		instance.leftCounter = 0.1f;
		
		Pauser.Game();
		
		Services.CoroutineManager.StartCoroutine(instance.ResetSoon());
	}
	
	/// <summary>
	/// Waits two frames after unpausing before restarting the room.
	/// </summary>
	IEnumerator ResetSoon()
	{
		yield return null;
		yield return null;
		Services.World.RestartRoom();
	}

    void ShowCards()
    {
        // Owned card indices are copied and sorted ascending, so the card screen opens on the
        // lowest one; with no cards owned, nothing happens and the layer stays open.
        List<int> cards = new List<int>(Services.ProfileManager.ActiveProfile.OwnedCards);
        if (cards.Count > 0)
        {
            ActualLayer.End();
            Core.Utility.Misc.SetActiveRecursively(ActualLayer.gameObject, false);

            List<CardItem> cardList = new List<CardItem>();
            cards.Sort();

            foreach (int index in cards)
            {
                cardList.Add(Services.CardHolder.GetCardForIndex(index));
            }

            _cardScreen.Activate(Services.CardHolder, cardList[0], cardList, CardsDone);
        }
    }

    /// <summary>
    /// Callback from the card screen that re-shows and restarts the layer ShowCards hid.
    /// </summary>
    void CardsDone()
    {
        Core.Utility.Misc.SetActiveRecursively(ActualLayer.gameObject, true);
        ActualLayer.Begin();
    }

    public void OuyaOnPause()
    {
        Debug.Log("PAAAAAUUUUUSSEEEE!");
        // Same opening conditions as the keyboard path in Update, so the system pause cannot stack
        // on an open menu or card screen.
        if (!_cardScreen.Active && currentLayer == PauseMenuLayer.Layer._NUM && CanPause && Input.Manager.CurrentLayer == Input.Layer.Game)
        {
            Show();
        }
    }

	void Update() 
	{
		if (leftCounter > 0f)
		{
			// Counts down with the fixed step even though this runs in Update.
			leftCounter -= Time.fixedDeltaTime;
		}
        if (!_cardScreen.Active)
        {
            if (currentLayer == PauseMenuLayer.Layer._NUM)
            {
                if (CanPause && Input.Manager.CurrentLayer == Input.Layer.Game)
                {
                    if(IsOuya.WellIsIt)
                    {
                        if(OuyaInputManager.GetButtonDown("SYS", 
                           OuyaSDK.OuyaPlayer.player1) || UnityEngine.Input.GetButtonDown("SYS")
                           || UnityEngine.Input.GetKeyDown(KeyCode.Menu) || 
                           OuyaInputManager.getPlayerKeyState(OuyaSDK.OuyaPlayer.player1).m_buttonSystem)
                        {
                           Debug.Log("222PAAAAAAUUUUUUUSSSSEEEE!!");
                           Show();
                        }
                    }
                    else if (UnityEngine.Input.GetButtonDown("Pause") || SteamOverlayPause)
                    {
                        Show();
                    }
                }
            }
			else if (Input.Manager.CurrentLayer == Input.Layer.InMenu && UnityEngine.Input.GetButtonDown("Pause"))
			{
				layers[(int)currentLayer].Escape();
			}
			else
			{
				layers[(int)currentLayer].Tick();
			}
        }
		// Refreshed every frame, menu open or not, as hh:mm:ss; Hours excludes whole days, so
		// 90061 seconds (1 day, 1 h, 1 min, 1 s) shows 01:01:01.
		System.TimeSpan time = System.TimeSpan.FromSeconds(Services.ProfileManager.ActiveProfile.SecondsPlayed);
		_textMesh.text = string.Format("{0}:{1}:{2}",
									   time.Hours.ToString("00"),
									   time.Minutes.ToString("00"),
									   time.Seconds.ToString("00"));
		
		// Cleared after the checks above, so an overlay activation can open the menu only on the
		// frame after it arrives.
		SteamOverlayPause = false;
	}
	
	public static void RunCommand(string command)
	{
		// The command is split on spaces; only the first word picks the action, and goto also
		// reads the second word as a Layer name through Enum.Parse.
		string[] commands = command.Split(' ');
		switch(commands[0].Trim())
		{
		case "buy":
			// Unpauses and destroys the Services, Rendering and Player(Clone) objects before
			// starting the purchase.
			IsShowing = false;
		
			Pauser.Game();
			GameObject.Destroy(GameObject.Find("Services"));
			GameObject.Destroy(GameObject.Find("Rendering"));
			GameObject.Destroy(GameObject.Find("Player(Clone)"));
		
			OuyaIAP.BuyIttleDew(true);
			break;
		case "goto":
            instance.Layer = (PauseMenuLayer.Layer)System.Enum.Parse(typeof(PauseMenuLayer.Layer), commands[1].Trim());
			break;
		case "resume":
			Hide();
			break;
        case "showcards":
            instance.ShowCards();
            break;
		case "quit":
			// Saves the active profile and resets the MechaItan phase, destroys the same three
			// objects as buy, and then loads the Intro05 scene.
			IsShowing = false;
			
			Pauser.Game();
			Services.ProfileManager.SaveActive(true, false);
			MechaItan.ResetPhase();
			GameObject.Destroy(GameObject.Find("Services"));
			GameObject.Destroy(GameObject.Find("Rendering"));
			GameObject.Destroy(GameObject.Find("Player(Clone)"));
			Application.LoadLevel("Intro05");
			break;
		case "reset":
			Reset();
			break;
		case "time":
			// Toggles the global flag and pushes it to the HUD camera; PauseMenuCheckmark reads
			// the same flag for its tick mark.
			GlobalProfile.Instance.DisplayTime = !GlobalProfile.Instance.DisplayTime;
			Services.HUDCamera.IsTimeDisplayed = GlobalProfile.Instance.DisplayTime;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Steps the multiplier by 0.1 per call; no bound is applied here, and unknown words are
	/// ignored.
	/// </summary>
	public static void Increase(string command)
	{
		string[] commands = command.Split(' ');
		switch(commands[0].Trim())
		{
		case "sound":
			AudioManager.SoundMultiplier += 0.1f;
			break;
		case "music":
			MusicPlayer.MusicMultiplier += 0.1f;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Mirror of Increase, lowering the multiplier by 0.1 per call with no bound applied here.
	/// </summary>
	public static void Decrease(string command)
	{
		string[] commands = command.Split(' ');
		switch(commands[0].Trim())
		{
		case "sound":
			AudioManager.SoundMultiplier -= 0.1f;
			break;
		case "music":
			MusicPlayer.MusicMultiplier -= 0.1f;
			break;
		default:
			break;
		}
	}
}
