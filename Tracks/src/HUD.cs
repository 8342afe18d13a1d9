/*
 * Drives the in-game HUD: a health paper with four heart sprites, a fold-out coin counter made of
 * three digit sprites and a bouncing coin, a spinning save indicator, a blinking tip icon and tool
 * buttons. Initialize must run before Tick, LateTick or any show or hide call, because it creates
 * every sprite those methods touch. Each Tick copies the player's health into Health, counts down
 * the coin display timer and lets the coin jump decay, while LateTick spins the save indicator.
 * Folding and unfolding the coin paper run as a coroutine kept in coinPaperCoroutine, and HideAll
 * and Show save and restore which parts are visible.
 */
using System;
using System.Collections;
using Coroutines;
using Core;
using Core.ConstantTypes;
using Core.Utility;
using UnityEngine;

public class HUD : MonoBehaviour, IUpdatable
{
	/// <summary>
	/// Coin values are clamped to 0..999 so that they fit these three digit sprites.
	/// </summary>
	private const int numberOfDigits = 3;
	[SerializeField]
	private Core.ConstantTypes.HUD _data;
	[SerializeField]
	private Map _map;
	[SerializeField]
	private ToolButtons _toolButtons;
	[SerializeField]
	private GameObject _saving;
	[SerializeField]
	private GameObject _mapIcon;
	[SerializeField]
	private GameObject _tippsieIcon;
	private SpriteAnimation paperSprite;
	private SpriteAnimation[] heartSprites;
	private SpriteAnimation coinPaperSprite;
	private SpriteAnimation[] coinNumberSprites;
	private SpriteAnimation coinCoinSprite;
	/// <summary>
	/// Handle to the running fold or unfold coroutine; it stays null until the first ShowCoin or
	/// non-forced HideCoin.
	/// </summary>
	private Coroutines.ICoroutineID coinPaperCoroutine;
	private int health;
	/// <summary>
	/// Fill level of each heart, 0..4, as computed by UpdateHealth.
	/// </summary>
	private int[] hearts = new int[4];
	private int paper = -1;
	private float savingRotation;
	private int coinNumber;
	/// <summary>
	/// Seconds left before the coin display folds away; a negative value means no countdown is
	/// running.
	/// </summary>
	private float coinTime;
	/// <summary>
	/// Current upward offset of the coin sprite; CoinJump sets it and Tick lowers it to zero.
	/// </summary>
	private float coinCoinJump;
	private bool _blinkTippsie;
	private float blinkCounter;
	/// <summary>
	/// Set only when ShowCoinPause opened the coin display, so HideCoinPause closes only what it
	/// opened.
	/// </summary>
	private bool shownByCoinPause;

	public int UpdateOrder
	{
		get
		{
			return Constants.UpdateOrder.HUDManager;
		}
	}

	public int StartOrder
	{
		get
		{
			return Constants.StartupOrder.HUDManager;
		}
	}

	public Map Map
	{
		get
		{
			return _map;
		}
	}

	/// <summary>
	/// Picks the configured offset for the HUD camera's aspect ratio; any other ratio falls back to
	/// the 16:10 value.
	/// </summary>
	private Vector2 PaperOffset
	{
		get
		{
			switch (Services.HUDCamera.AspectRatio)
			{
				case AspectRatios.Aspect5By4: return _data.PaperOffset5By4;
				case AspectRatios.Aspect4By3: return _data.PaperOffset4By3;
				case AspectRatios.Aspect3By2: return _data.PaperOffset3By2;
				case AspectRatios.Aspect16By10: return _data.PaperOffset16By10;
				case AspectRatios.Aspect16By9: return _data.PaperOffset16By9;
				default: return _data.PaperOffset16By10;
			}
		}
	}

	private Vector2 CoinPaperOffset
	{
		get
		{
			switch (Services.HUDCamera.AspectRatio)
			{
				case AspectRatios.Aspect5By4: return _data.CoinPaperOffset5By4;
				case AspectRatios.Aspect4By3: return _data.CoinPaperOffset4By3;
				case AspectRatios.Aspect3By2: return _data.CoinPaperOffset3By2;
				case AspectRatios.Aspect16By10: return _data.CoinPaperOffset16By10;
				case AspectRatios.Aspect16By9: return _data.CoinPaperOffset16By9;
				default: return _data.CoinPaperOffset16By10;
			}
		}
	}

	/// <summary>
	/// The index follows the characters of the "D3" string, so index 0 is the hundreds digit.
	/// </summary>
	private Vector2 GetCoinNumberPosition(int index)
	{
		switch (index)
		{
			case 0: return _data.CoinNumberOffset1;
			case 1: return _data.CoinNumberOffset2;
			case 2: return _data.CoinNumberOffset3;
			default: throw new Exception();
		}
	}

	private Vector2 GetCoinNumberScale(int index)
	{
		switch (index)
		{
			case 0: return _data.CoinNumberScale1;
			case 1: return _data.CoinNumberScale2;
			case 2: return _data.CoinNumberScale3;
			default: throw new Exception();
		}
	}

	private Vector2 HeartOneOffset { get { return _data.GetHeartOffset(0); } }
	private Vector2 HeartTwoOffset { get { return _data.GetHeartOffset(1); } }
	private Vector2 HeartThreeOffset { get { return _data.GetHeartOffset(2); } }
	private Vector2 HeartFourOffset { get { return _data.GetHeartOffset(3); } }
	private Vector2 PaperScale { get { return _data.PaperScale; } }
	private Vector2 CoinPaperScale { get { return _data.CoinPaperScale; } }
	private Vector2 CoinCoinOffset { get { return _data.CoinCoinOffset; } }
	private Vector2 CoinCoinScale { get { return _data.CoinCoinScale; } }
	private float CoinCoinJump { get { return _data.CoinCoinJump; } }
	private float CoinCoinFall { get { return _data.CoinCoinFall; } }
	public float CoinUpdateDelay { get { return _data.CoinIncrementDelay; } }
	private Vector2 HeartOneScale { get { return _data.GetHeartScale(0); } }
	private Vector2 HeartTwoScale { get { return _data.GetHeartScale(1); } }
	private Vector2 HeartThreeScale { get { return _data.GetHeartScale(2); } }
	private Vector2 HeartFourScale { get { return _data.GetHeartScale(3); } }
	private Vector2 CoinOffset { get { return _data.CoinOffset; } }
	public float CoinDepth { get { return _data.CoinDepth; } }
	public Vector2 CoinScale { get { return _data.CoinScale; } }
	/// <summary>
	/// Point in world space, offset from the HUD camera's position.
	/// </summary>
	public Vector2 CoinPosition { get { return (Vector2)Services.HUDCamera.transform.position + CoinOffset; } }
	public float CoinTime { get { return _data.CoinTime; } }

	/// <summary>
	/// Read again on each counting step, so the count follows changes made while it is animating.
	/// </summary>
	public int TargetCoinAmount { get { return Services.Player.Coins; } }

	/// <summary>
	/// Setting either value resets the counter and turns the icon back on, so a blink that ends
	/// always leaves the icon visible.
	/// </summary>
	public bool BlinkTippsie
	{
		get { return _blinkTippsie; }
		set
		{
			_blinkTippsie = value;
			blinkCounter = 0;
			_tippsieIcon.SetActiveRecursively(true);
		}
	}

	/// <summary>
	/// The setter redraws the heart frames at once; Tick writes this value every tick.
	/// </summary>
	public int Health
	{
		get
		{
			return health;
		}
		set
		{
			health = value;
			UpdateHealth();
		}
	}
	/// <summary>
	/// Starts at -1; the setter refreshes the paper frame and which hearts are active.
	/// </summary>
	public int Paper
	{
		get
		{
			return paper;
		}
		set
		{
			paper = value;
			UpdatePaper();
		}
	}

	void Awake()
	{
		UpdateManager.Add(this, UpdateLayer.GuiIngame);
	}

	/// <summary>
	/// Hearts are parented to the health paper, and digits and coin to the coin paper, so each
	/// group moves with its paper; the coin parts start hidden.
	/// </summary>
	public void Initialize()
	{
		paperSprite = Services.AnimationManager.CreateAnimation("HealthPaper", transform);
		// UpdateTransforms later overwrites this position with one that has a z of 0.5.
		paperSprite.GameObject.transform.localPosition = Position2D.ToVector3(PaperOffset);
		paperSprite.PlaySingleFrame("Paper", 0);
		heartSprites = new SpriteAnimation[4];
		for (int i = 0; i < 4; ++i)
		{
			heartSprites[i] = Services.AnimationManager.CreateAnimation("HealthHeart", transform);
			heartSprites[i].GameObject.transform.parent = paperSprite.GameObject.transform;
			heartSprites[i].PlaySingleFrame("HeartOne", 0);
		}
		// The loop gave every heart the same first animation; each heart now gets its own, at
		// frame 0.
		heartSprites[0].PlaySingleFrame("HeartOne", 0);
		heartSprites[1].PlaySingleFrame("HeartTwo", 0);
		heartSprites[2].PlaySingleFrame("HeartThree", 0);
		heartSprites[3].PlaySingleFrame("HeartFour", 0);

		coinPaperSprite = Services.AnimationManager.CreateAnimation("CoinPaper", transform);
		coinPaperSprite.Visible = false;
		coinNumberSprites = new SpriteAnimation[numberOfDigits];
		for (int i = 0; i < numberOfDigits; ++i)
		{
			coinNumberSprites[i] = Services.AnimationManager.CreateAnimation("CoinNumber", transform);
			coinNumberSprites[i].GameObject.transform.parent = coinPaperSprite.GameObject.transform;
			coinNumberSprites[i].Visible = false;
		}
		coinCoinSprite = Services.AnimationManager.CreateAnimation("CoinCoin", transform);
		coinCoinSprite.GameObject.transform.parent = coinPaperSprite.GameObject.transform;
		coinCoinSprite.Visible = false;

		UpdateTransforms();
		SetColor(1.0f);
		// Seeds coinNumber from the profile's gold and shows it without restarting the coin timer.
		ForceSetCoinNumber(coinNumber = Services.ProfileManager.ActiveProfile.Gold);
	}

	public void Cleanup()
	{

	}
	
	/// <summary>
	/// Restarts the hide countdown without showing the coin display.
	/// </summary>
	public void KeepCoinsVisible()
	{
		coinTime = CoinTime;
	}

	public void Tick()
	{
		_toolButtons.Tick();

		if (BlinkTippsie)
		{
			// The icon shows while the integer part is even, so it flips every 1/1.4 of summed
			// fixedDeltaTime and the blink stops after 12/1.4 ≈ 8.57 of it.
			blinkCounter += Time.fixedDeltaTime * 1.4f;
			_tippsieIcon.SetActiveRecursively((int)blinkCounter % 2 == 0);

			if (blinkCounter > 12.0f)
			{
				BlinkTippsie = false;
			}
		}

		// Skipped while there is no player; otherwise health is read every tick.
		if(Services.Player != null)
			Health = Services.Player.Character.Health;

		// HideCoin is called once, on the tick the timer crosses below zero; later ticks skip this
		// block.
		if (coinTime >= 0.0f)
		{
			coinTime -= Constants.Elapsed;
			if (coinTime < 0.0f)
				HideCoin();
		}

		if (coinCoinJump > 0.0f)
		{
			// Falls at CoinCoinFall units per elapsed time and is clamped at zero.
			coinCoinJump -= Constants.Elapsed * CoinCoinFall;
			if (coinCoinJump < 0.0f)
				coinCoinJump = 0.0f;
		}

		// The coin is placed again every tick: its fixed offset at z 0.05, raised by the current
		// jump.
		coinCoinSprite.GameObject.transform.localPosition = Position2D.ToVector3(CoinCoinOffset, 0.05f) + new Vector3(0, coinCoinJump, 0);
	}

	public void LateTick()
	{
		// The first child renders only while the profile is saving, but the rotation keeps running
		// either way.
		_saving.transform.GetChild(0).renderer.enabled = Services.ProfileManager.IsSaving;
		// A fixed step each late tick, wrapped so the angle stays between -360 and 0.
		savingRotation -= 3.3333335f;
		if(savingRotation < -360.0f)
			savingRotation += 360.0f;
		_saving.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, savingRotation));
	}

	/// <summary>
	/// Affects only the hearts and health paper through SetColor; the coins and tools keep their
	/// alpha.
	/// </summary>
	public void FadeOut(float time)
	{
		Services.CoroutineManager.StartCoroutine(Fade(time, false));
	}

	public void FadeIn(float time)
	{
		Services.CoroutineManager.StartCoroutine(Fade(time, true));
	}

	public void ShowCoinPause()
	{
		// Opens only when no fold coroutine is running and the coin parts are hidden, and it jumps
		// to the unfolded frame 6 with no animation.
		if ((coinPaperCoroutine == null || !coinPaperCoroutine.Active) && !coinPaperSprite.Visible && !coinCoinSprite.Visible)
		{
			coinPaperSprite.Visible = true;
			coinPaperSprite.PlaySingleFrame("Unfold", 6);
			coinCoinSprite.Visible = true;
			coinCoinSprite.PlaySingleFrame("Spin", 0);
			for (int i = 0; i < numberOfDigits; ++i)
				coinNumberSprites[i].Visible = true;
			shownByCoinPause = true;
		}
	}

	public void HideCoinPause()
	{
		if (shownByCoinPause)
		{
			coinCoinSprite.Visible = false;
			for (int i = 0; i < numberOfDigits; ++i)
				coinNumberSprites[i].Visible = false;
			coinPaperSprite.Visible = false;
			shownByCoinPause = false;
		}
	}

	public void ShowCoin()
	{
		// A stopped fold can leave the paper half hidden, so it is forced visible; if the coin is
		// still hidden, the unfold then plays from the start.
		if (coinPaperCoroutine != null && coinPaperCoroutine.Active)
		{
			coinPaperSprite.Visible = true;
			coinPaperCoroutine.Stop();
		}
		coinTime = CoinTime;
		if (!coinPaperSprite.Visible || !coinCoinSprite.Visible)
		{
			coinPaperCoroutine = Services.CoroutineManager.StartCoroutine(WaitingForPaper(true));
		}
	}

	public void HideCoin(bool force = false)
	{
		if (coinPaperCoroutine != null && coinPaperCoroutine.Active)
		{
			coinPaperCoroutine.Stop();
		}
		// Nothing more happens if the paper is already hidden; a forced hide skips the fold
		// animation and hides all coin parts at once.
		if (coinPaperSprite.Visible)
		{
			if (!force)
				coinPaperCoroutine = Services.CoroutineManager.StartCoroutine(WaitingForPaper(false));
			else
			{
				coinCoinSprite.Visible = false;
				for (int i = 0; i < numberOfDigits; ++i)
					coinNumberSprites[i].Visible = false;

				coinPaperSprite.Visible = false;
			}
		}
	}

	public void ShowPaper()
	{
		paperSprite.Visible = true;
		foreach (SpriteAnimation sprite in heartSprites)
			sprite.Visible = true;
		UpdatePaper();
	}

	public void HidePaper()
	{
		paperSprite.Visible = false;
		foreach (SpriteAnimation sprite in heartSprites)
			sprite.Visible = false;
	}

	public void ShowTools()
	{
		_toolButtons.Show();
	}
	
	public void HideTools()
	{
		_toolButtons.Hide();
	}
	
	public void ShowMapIcon()
	{
		Misc.SetActiveRecursively(_mapIcon, true);
	}
	
	public void HideMapIcon()
	{
		Misc.SetActiveRecursively(_mapIcon, false);
	}

	public void ShowTippsie()
	{
		Misc.SetActiveRecursively(_tippsieIcon, true);
	}

	public void HideTippsie()
	{
		Misc.SetActiveRecursively(_tippsieIcon, false);
	}

	public struct HUDShowState {
		public bool paper;
		public bool tools;
		public bool coins;
		public bool mapIcon;
        public bool tippsie;
	}

	/// <summary>
	/// Records visibility before hiding; coins are force-closed so no fold coroutine is left
	/// running.
	/// </summary>
	public HUDShowState HideAll()
	{
		var state = new HUDShowState();
		state.paper = paperSprite.Visible;
		state.tools = _toolButtons.Visible;
		state.coins = coinPaperSprite.Visible;
		state.mapIcon = _mapIcon.active;
        state.tippsie = _tippsieIcon.active;

		HidePaper();
		HideTools();
		HideCoin(true);
		HideMapIcon();
		HideTippsie();

		return state;
	}

	/// <summary>
	/// Coins come back through ShowCoin, so the unfold plays again and the hide timer restarts.
	/// </summary>
	public void Show(HUDShowState state)
	{
		if (state.paper)
			ShowPaper();

		if (state.tools)
			ShowTools();

		if (state.coins)
			ShowCoin();

		if (state.mapIcon)
			ShowMapIcon();

		if (state.tippsie)
			ShowTippsie();
	}

	/// <summary>
	/// Unwrapping waits each frame until the Unfold animation ends and then shows the coin and
	/// digits; wrapping hides them first, then folds and hides the paper.
	/// </summary>
	private IEnumerator WaitingForPaper(bool unwrapping)
	{
		if (unwrapping)
		{
			coinPaperSprite.Visible = true;
			coinPaperSprite.Play("Unfold");
			while (!coinPaperSprite.IsDone)
				yield return null;
			coinCoinSprite.Visible = true;
			coinCoinSprite.Play("Spin");
			for (int i = 0; i < numberOfDigits; ++i)
				coinNumberSprites[i].Visible = true;
		}
		else
		{
			coinCoinSprite.Visible = false;
			for (int i = 0; i < numberOfDigits; ++i)
				coinNumberSprites[i].Visible = false;
			coinPaperSprite.Play("Fold");
			while (!coinPaperSprite.IsDone)
				yield return null;
			coinPaperSprite.Visible = false;
		}
	}

	public void GetCoins()
	{
		ShowCoin();
		Services.CoroutineManager.StartCoroutine(AnimateCoinNumber());
	}

	/// <summary>
	/// After the delay, the count moves one step at a time toward the target: upward it waits two
	/// frames per coin, downward one frame. For example, 10 to 15 takes five steps and ten frames.
	/// </summary>
	private IEnumerator AnimateCoinNumber()
	{
		yield return Core.Utility.Coroutines.WaitForTime(CoinUpdateDelay);

		if (coinNumber < TargetCoinAmount)
		{
			while (coinNumber < TargetCoinAmount)
			{
				SetCoinNumber(++coinNumber);
				yield return null;
				yield return null;
			}
		}
		else if (coinNumber > TargetCoinAmount)
		{
			while (coinNumber > TargetCoinAmount)
			{
				SetCoinNumber(--coinNumber);
				yield return null;
			}
		}

		yield break;
	}

	/// <summary>
	/// Clamps to 0..999 and pads to three digits, so 7 becomes "007" and each digit sprite plays
	/// the animation named by its character; neither coinNumber nor the timer changes.
	/// </summary>
	public void ForceSetCoinNumber(int number)
	{
		if (number > 999)
			number = 999;

		if (number < 0)
			number = 0;

		string numbers = number.ToString("D3");
		int i = 0;
		foreach (char c in numbers)
			coinNumberSprites[i++].Play(c.ToString());

	}

	/// <summary>
	/// Works like ForceSetCoinNumber, but also restarts the hide timer so the counter stays open
	/// while it counts.
	/// </summary>
	private void SetCoinNumber(int number)
	{
		if (number > 999)
			number = 999;

		if (number < 0)
			number = 0;

		coinTime = CoinTime;
		string numbers = number.ToString("D3");
		int i = 0;
		if(numbers.Length <= 3)
			foreach(char c in numbers)
				coinNumberSprites[i++].Play(c.ToString());
		else
			throw new Exception("Invalid number of coins: " + number);
	}

	public void CoinJump()
	{
		coinCoinJump = CoinCoinJump;
	}

	/// <summary>
	/// The counter runs from 0 to time, or from time to 0, by an Elapsed step taken once at the
	/// start, and alpha is counter/time. The last SetColor lands exactly on 1 or 0, and a time of
	/// zero snaps to it at once.
	/// </summary>
	private IEnumerator Fade(float time, bool fadeIn)
	{
		float alpha = fadeIn ? 0 : 1;
		float counter = fadeIn ? 0.0f : time;
		float step = Constants.Elapsed * (fadeIn ? 1.0f : -1.0f);
		while (fadeIn ? counter < time : counter > 0.0f)
		{
			counter += step;
			alpha = counter / time;
			SetColor(alpha);
			yield return null;
		}
		SetColor(fadeIn ? 1 : 0);
		yield break;
	}

	/// <summary>
	/// Only the hearts and health paper take the alpha.
	/// </summary>
	private void SetColor(float alpha)
	{
		for(int i = 0; i < 4; ++i)
			heartSprites[i].Alpha = alpha;
		paperSprite.Alpha = alpha;
	}

	/// <summary>
	/// Each heart holds four points, so health 10 gives fills of 4, 4, 2 and 0; values below 0 or
	/// above 16 are clamped.
	/// </summary>
	private void UpdateHealth()
	{
		hearts[0] = Mathf.Clamp(health, 0, 4);
		hearts[1] = Mathf.Clamp(health - 4, 0, 4);
		hearts[2] = Mathf.Clamp(health - 8, 0, 4);
		hearts[3] = Mathf.Clamp(health - 12, 0, 4);
		heartSprites[0].PlaySingleFrame("HeartOne", hearts[0]);
		heartSprites[1].PlaySingleFrame("HeartTwo", hearts[1]);
		heartSprites[2].PlaySingleFrame("HeartThree", hearts[2]);
		heartSprites[3].PlaySingleFrame("HeartFour", hearts[3]);
	}

	/// <summary>
	/// The first heart is never switched off here; a paper value of 8, for example, activates
	/// hearts one to three.
	/// </summary>
	private void UpdatePaper()
	{
		paperSprite.PlaySingleFrame("Paper", paper);
		heartSprites[1].GameObject.active = paper > 3;
		heartSprites[2].GameObject.active = paper > 7;
		heartSprites[3].GameObject.active = paper > 11;
	}

	/// <summary>
	/// Heart and digit offsets are local to their paper parents. The coin gets only its scale here,
	/// because Tick sets its position.
	/// </summary>
	private void UpdateTransforms()
	{
		paperSprite.GameObject.transform.localPosition = Position2D.ToVector3(PaperOffset) + new Vector3(0, 0, 0.5f);
		paperSprite.GameObject.transform.localScale = new Vector3(PaperScale.x, PaperScale.y, 1.0f);
		heartSprites[0].GameObject.transform.localPosition = Position2D.ToVector3(HeartOneOffset, 0.05f);
		heartSprites[1].GameObject.transform.localPosition = Position2D.ToVector3(HeartTwoOffset, 0.05f);
		heartSprites[2].GameObject.transform.localPosition = Position2D.ToVector3(HeartThreeOffset, 0.05f);
		heartSprites[3].GameObject.transform.localPosition = Position2D.ToVector3(HeartFourOffset, 0.05f);
		heartSprites[0].GameObject.transform.localScale = new Vector3(HeartOneScale.x, HeartOneScale.y, 1.0f);
		heartSprites[1].GameObject.transform.localScale = new Vector3(HeartTwoScale.x, HeartTwoScale.y, 1.0f);
		heartSprites[2].GameObject.transform.localScale = new Vector3(HeartThreeScale.x, HeartThreeScale.y, 1.0f);
		heartSprites[3].GameObject.transform.localScale = new Vector3(HeartFourScale.x, HeartFourScale.y, 1.0f);

		coinPaperSprite.GameObject.transform.localPosition = Position2D.ToVector3(CoinPaperOffset, -0.5f);
		coinPaperSprite.GameObject.transform.localScale = new Vector3(CoinPaperScale.x, CoinPaperScale.y, 1.0f);
		for (int i = 0; i < numberOfDigits; ++i)
		{
			// GetCoinNumberPosition and GetCoinNumberScale know three digits and throw for any
			// other index.
			coinNumberSprites[i].GameObject.transform.localPosition = new Vector3(GetCoinNumberPosition(i).x, GetCoinNumberPosition(i).y, -0.05f);
			coinNumberSprites[i].GameObject.transform.localScale = new Vector3(GetCoinNumberScale(i).x, GetCoinNumberScale(i).y, 1.0f);
		}
		coinCoinSprite.GameObject.transform.localScale = new Vector3(CoinCoinScale.x, CoinCoinScale.y, 1.0f);
	}

}
