/*
 * Runs the sequence shown when the player takes an item from a chest. The item sprite pops out at
 * the chest, grows and pulses, then either an explanation panel with Tippsie and fetched text or a
 * card panel stays up until Attack is pressed. Begin locks pausing, binds SkipInput to Attack on
 * the dialog layer and starts Show as a coroutine; End undoes those steps. For paper pieces, End
 * then starts Paper, which flies the sprite along a curve to the HUD paper counter, increments it
 * and sets health to 999. Show waits while a Paper flight is still running.
 */
using System;
using UnityEngine;
using System.Collections;
using Coroutines;
using Random = UnityEngine.Random;
using Core.Utility;

public class InfoScreen : MonoBehaviour
{
    /// <summary>
    /// Selects the item animation, chest sound and text key that Show uses.
    /// </summary>
    public enum Screen
    {
        IceWand,
        PortalWand,
        FireSword,
        Paper,
		Map,
        Card
    }

	[SerializeField]
	PackedSprite _screen;
	[SerializeField]
	PackedSprite _tippsie;
	[SerializeField]
	PackedSprite _item;
	[SerializeField]
	PackedSprite _title;
    [SerializeField]
    TextMesh _textMesh;
    [SerializeField]
    TippsiesTips _tippsiesTips;
	[SerializeField]
	CardInfoScreen _cardInfoScreen;
	
	[SerializeField]
	AudioSource _paperFlyingSound;
	[SerializeField]
	AudioSource _paperInstructionsPopUpSound;
	[SerializeField]
	AudioSource _paperFuseSound;
	
	[SerializeField]
    AudioSource _paperFromChestSound;
	[SerializeField]
    AudioSource _mapFromChestSound;
	[SerializeField]
    AudioSource _fireSwordFromChestSound;
    [SerializeField]
    AudioSource _iceWandFromChestSound;
    [SerializeField]
    AudioSource _portalWandFromChestSound;
	[SerializeField]
    AudioSource _cardFromChestSound;
	
    /// <summary>
    /// Layout position and scale of the item sprite, captured in Start and restored before the
    /// panel appears.
    /// </summary>
    Vector3 startItemPosition;
    Vector3 startItemScale;

    public bool Visible
    {
        get
        {
            // True only when all six parts are active.
            return _title.gameObject.active && _screen.gameObject.active && _item.gameObject.active && _tippsie.gameObject.active && _textMesh.gameObject.active && _cardInfoScreen.gameObject.active;
        }
        set
        {
            _cardInfoScreen.gameObject.active = _textMesh.gameObject.active = _tippsie.gameObject.active = _item.gameObject.active = _screen.gameObject.active = _title.gameObject.active = value;
        }
    }

    public TippsiesTips TippsiesTips { get { return _tippsiesTips; } }
    
	ICoroutineID showCoroutine;
	ICoroutineID paperCoroutine;
    /// <summary>
    /// Seconds left after Begin: set to 3 and counted down in FixedUpdate.
    /// </summary>
    float cooldown;
	
	AudioSource loopSound;

    public void Start()
	{
		_cardInfoScreen.Deactivate();
        Visible = false;
        startItemPosition = _item.transform.localPosition;
        startItemScale = _item.transform.localScale;
    }

    public void FixedUpdate()
    {
        if (cooldown > 0.0f)
        {
            cooldown -= Core.Constants.Elapsed;
        }
    }

	/// <summary>
	/// Remembered from Begin so that End can take the paper path once Show finishes.
	/// </summary>
	bool isPaper;
    public void Begin(Screen screen, Chest chest)
	{
		// Must be paired with the UnlockPausing("info") call in End.
		PauseMenuController.LockPausing("info");
        // Registered on the dialog layer; both branches of End unbind it.
        Input.Manager.Bind("Attack", SkipInput, Input.Layer.Dialog);
        Services.HUD.HideCoin(false);
        Services.HUD.HidePaper();
		showCoroutine = Services.CoroutineManager.StartCoroutine(Show(screen, chest), null, CoroutineLayer.Player);
        isPaper = screen == Screen.Paper;
        cooldown = 3.0f;
    }

    IEnumerator Show(Screen screen, Chest chest)
    {
		// Waits for an earlier paper flight to finish, since both coroutines move the same _item
		// sprite.
		while (paperCoroutine != null)
		{
			yield return null;
		}
        _item.PlayAnim("IceWand");
        switch (screen)
        {
            case Screen.IceWand:
                _item.PlayAnim("IceWand");
				Services.AudioManager.PlayOneShot(_iceWandFromChestSound, AudioManager.AudioLayer.Chest);
                break;
            case Screen.PortalWand:
                _item.PlayAnim("PortalWand");
				Services.AudioManager.PlayOneShot(_portalWandFromChestSound, AudioManager.AudioLayer.Chest);
                break;
            case Screen.FireSword:
                _item.PlayAnim("FireSword");
				Services.AudioManager.PlayOneShot(_fireSwordFromChestSound, AudioManager.AudioLayer.Chest);
                break;
            case Screen.Paper:
                _item.PlayAnim("PaperCrumple");
				Services.AudioManager.PlayOneShot(_paperFromChestSound, AudioManager.AudioLayer.Chest);
                break;
			case Screen.Map:
				_item.PlayAnim("Map");
				Services.AudioManager.PlayOneShot(_mapFromChestSound, AudioManager.AudioLayer.Chest);
				break;
			case Screen.Card:
				_item.PlayAnim("Card");
				Services.AudioManager.PlayOneShot(_cardFromChestSound, AudioManager.AudioLayer.Chest);
				break;
        }

        // Placed at the chest in world space, then offset half a unit right and down in local
        // space, with depth forced to the layout depth.
        _item.transform.position = chest.transform.position;
        Vector3 pos = _item.transform.localPosition;
        pos.x += 0.5f;
        pos.y -= 0.5f;
        pos.z = startItemPosition.z;
        _item.transform.localPosition = pos;
        // Starts at zero scale so the pop-out grows from nothing.
        _item.transform.localScale = Vector3.zero;

        _item.gameObject.active = true;
        yield return null;
        float counter = 0.0f;
        float time = 0.5f;
        Vector3 startPos = _item.transform.localPosition;

        // The counter advances before the test, so the first frame already has a positive lambda.
        // With 0.1 steps, the frames use roughly 0.2, 0.4, 0.6 and 0.8.
        while ((counter += Core.Constants.Elapsed) < time)
        {
            float lambda = counter / time;
            _item.transform.localPosition = Misc.SmoothStep(startPos, startPos + new Vector3(0.0f, 1.25f, 0.0f), lambda);
            float scale = Misc.SmoothStep(0.0f, 1.0f, lambda);
            _item.transform.localScale = new Vector3(scale, scale, scale);

            // Once the crumple animation ends, the paper switches to its idle animation.
            if (isPaper && !_item.IsAnimating())
            {
                _item.PlayAnim("PaperIdle");
            }

            yield return null;
        }

        counter = 0.0f;
        time = 1.0f;
        while ((counter += Core.Constants.Elapsed) < time)
        {
            // Pulse: scale swings between 0.95 and 1.05. The sine's period is about 2.1 s, so the
            // 1 s loop rises to 1.05 near 0.52 s and ends near 1.007.
            float scale = 1.0f + Mathf.Sin(counter * 3.0f) * 0.05f;
            _item.transform.localScale = new Vector3(scale, scale, scale);

            yield return null;
        }

		// Paper shows its panel only when the profile's count, read before this piece is added, is
		// 0 or 3; any other count goes straight to End.
		if (isPaper && Services.ProfileManager.ActiveProfile.PaperPieces != 0 && Services.ProfileManager.ActiveProfile.PaperPieces != 3)
		{
			End();
			yield break;
		}
		
		Services.AudioManager.Play(_paperInstructionsPopUpSound, AudioManager.AudioLayer.Chest);
		
		if (screen != Screen.Card)
		{
			_item.transform.localPosition = startItemPosition;
			_item.transform.localScale = startItemScale;
			yield return null;
	
			Visible = true;
			_cardInfoScreen.Deactivate();
	        _title.PlayAnim("Title");
	        _screen.PlayAnim("Screen");
	        _tippsie.PlayAnim("Drunk");
	        if (isPaper)
	        {
				// The text key is picked from the piece count; for example, a count of 3 fetches
				// InfoScreenPaper3.
				if (Services.ProfileManager.ActiveProfile.PaperPieces == 11)
				{
					_textMesh.text = Services.TextFetcher.Fetch("InfoScreenPaper4");
				}
				else
				{
					_textMesh.text = Services.TextFetcher.Fetch("InfoScreenPaper" + (Services.ProfileManager.ActiveProfile.PaperPieces % 4).ToString());
				}
	        }
			else if (screen == Screen.Map)
			{
				// Map text is keyed by how many maps the profile holds, for example
				// InfoScreenMap2.
				_textMesh.text = Services.TextFetcher.Fetch("InfoScreenMap" + Services.ProfileManager.ActiveProfile.NumMaps.ToString());
			}
			else
			{
		        // Other items use the enum name, for example InfoScreenFireSword.
		        _textMesh.text = Services.TextFetcher.Fetch("InfoScreen" + screen.ToString());
			}
	        // Changes the colour on the font's material, which other text using the same font
	        // shares.
	        _textMesh.font.material.color = Color.black;
		}
		else
		{
			_item.gameObject.active = false;
			// Card pickups hide the item sprite and show the card panel for the chest's card index
			// instead.
			_cardInfoScreen.Activate(Services.CardHolder, Services.CardHolder.GetCardForIndex(chest.CardIndex), null, null);
		}
		// Cleared here, before the wait for input begins.
		showCoroutine = null;

		while (true)
		{
			// Reads the raw Attack axis straight from Unity, not through the bound input action.
			if (UnityEngine.Input.GetAxisRaw("Attack") > 0.0f)
			{
				End();
				break;
			}
			yield return null;
		}
    }
	
	public void End()
	{
		// Runs on both paths, and pausing is unlocked at the end either way.
		Services.Player.EndGainItemAnimation();
		if (isPaper)
		{
			Visible = false;
	        // The sprite stays active for the flight to the HUD while the rest of the panel hides.
	        _item.gameObject.active = true;
	        Input.Manager.Unbind("Attack", SkipInput);
	        // Stored so that a later Show waits until the flight finishes.
	        paperCoroutine = Services.CoroutineManager.StartCoroutine(Paper());
		}
		else
		{
			_cardInfoScreen.Deactivate();
	        Visible = false;
	        Input.Manager.Unbind("Attack", SkipInput);
	        Services.HUD.ShowPaper();
	        Services.HUD.ShowTools();
		}
		
		PauseMenuController.UnlockPausing("info");
	}
	
	IEnumerator Paper()
	{
        Services.HUD.ShowPaper();
        
		_item.PlayAnim("PaperFlop");
		// The flight sound is parented to this object and centred on it.
		loopSound = Services.AudioManager.Play(_paperFlyingSound, transform.position, AudioManager.AudioLayer.World); 
		loopSound.transform.parent = transform;
		loopSound.transform.localPosition = Vector3.zero;
		
		float counter = 0.0f;
		// The start point is taken relative to the world camera, and each frame the curve result
		// is shifted back by that camera's current position, so the path follows camera movement.
		Vector2 startPosition = _item.transform.position - Services.WorldCamera.transform.position;
		// Target x moves 0.2 per piece: with 3 pieces, the offset is -4.9 + 0.4 * 3 / 2 = -4.3.
		Vector3 numPaperOffset = new Vector2(-4.9f, 3.0f) + new Vector2(0.4f, 0.0f) * Services.ProfileManager.ActiveProfile.PaperPieces / 2.0f;


		while ((counter += Core.Constants.Elapsed) < 2.5f)
		{
			// Recomputed every frame so the target follows the HUD and the HUD camera.
			Vector2 endPosition = Services.HUDCamera.transform.position + numPaperOffset - Services.HUD.transform.position;
			if (Services.ProfileManager.ActiveProfile.PaperPieces % 2 == 1)
			{
				// Odd counts aim a quarter unit lower.
				endPosition.y -= 0.25f;
			}
			// The control point takes the start's x and the end's y, so the flight starts moving
			// vertically and arrives moving horizontally.
			Vector2 midPosition = new Vector2(startPosition.x, endPosition.y);

			float lambda = counter / 2.5f;
			Vector3 newPos = (Vector3)Misc.QuadraticBezierCurve(startPosition, midPosition, endPosition, lambda) + Services.WorldCamera.transform.position;
			newPos.z = -300.5f;
			// Shrinks linearly from 1.5 to 0.7 over the 2.5 s flight.
			_item.transform.localScale = Misc.LinearStep(new Vector3(1.5f, 1.5f, 1.5f), new Vector3(0.7f, 0.7f, 0.7f), lambda);
			_item.transform.position = newPos;
			yield return null;
		}
		
		// Snaps to the exact end point, because the loop stops before lambda reaches 1.
		Vector2 finalEndPosition = Services.HUDCamera.transform.position + numPaperOffset + (Services.WorldCamera.transform.position - Services.HUD.transform.position);
		_item.transform.position = finalEndPosition;
		_item.gameObject.active = false;
		
		// Increments the HUD count and copies it into the profile, so the two agree after each
		// piece.
		Services.ProfileManager.ActiveProfile.PaperPieces = ++Services.HUD.Paper;
		Services.Player.SetHealth(999);
		
		// Cleared before the remaining cleanup, so a waiting Show can go ahead on its next frame.
		paperCoroutine = null;
		
		// Removes the looping flight AudioSource once the flight ends.
		Destroy(loopSound);
		
		Services.AudioManager.PlayOneShot(_paperFuseSound, AudioManager.AudioLayer.World);
	}

    void SkipInput(Input.InputAction action)
    {
    }
}
