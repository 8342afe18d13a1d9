/*
 * Draws the HUD into a render texture sized from the screen's aspect ratio and shows it on a plane
 * scaled to match, rebuilding both when the aspect changes and raising AspectRatioChanged. It also
 * shows the active profile's play time as hours, minutes and seconds. Awake registers with
 * UpdateManager and hides the time; Initialize builds the first texture and applies the profile's
 * display setting.
 */
using System;

using System.IO;

using Core;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class HUDCamera : MonoBehaviour, IUpdatable
{
	public event Action<HUDCamera> AspectRatioChanged;

	public RenderTexture RenderTexture { get; private set; }
	public float ScreenAspectRatio { get; private set; }
	public float CameraAspectRatio { get; private set; }
	public AspectRatios AspectRatio { get; private set; }

	[SerializeField] private Transform _renderPlane;
	[SerializeField] private TextMesh _timeDisplayer;
	int prevSec;

	public bool IsTimeDisplayed
	{
		get
		{
			return _timeDisplayer.transform.parent.gameObject.active;
		}
		set
		{
			_timeDisplayer.transform.parent.gameObject.SetActiveRecursively(value);
		}
	}

	#region IUpdatable implementation
	public int UpdateOrder
	{
		get { return Constants.UpdateOrder.HUDCamera; }
	}

	public int StartOrder
	{
		get
		{
			return Constants.StartupOrder.HUDCamera;
		}
	}
	#endregion

	void Awake()
	{
		IsTimeDisplayed = false;
		UpdateManager.Add(this);
	}

	public void Initialize()
	{
		ResolutionChanged();
		IsTimeDisplayed = Services.ProfileManager.GlobalProfile.DisplayTime;
	}

	public void Cleanup()
	{
		RenderTexture.Release();
		Destroy(_renderPlane.renderer.material);
	}

	public void Tick()
	{
	}

	public void LateTick()
	{
	}
	
	void Update()
	{
		// check screen size for resolution changes
		if (Math.Abs(((float)Screen.width / (float)Screen.height) - ScreenAspectRatio) > 0.01f)
		{
			// Rebuilds only when width over height differs from the stored ratio by more than
			// 0.01, so tiny float differences don't recreate the texture every frame.
			ResolutionChanged();
		}

		if(Services.ProfileManager != null)
		{
			int secPlay = (int)Services.ProfileManager.ActiveProfile.SecondsPlayed;
			if (secPlay > prevSec)
			{
				TimeSpan playTime = TimeSpan.FromSeconds(secPlay);
				// Play time of a day or more is shown capped at 23:59:59 rather than wrapping.
				if (playTime.Days > 0)
				{
					_timeDisplayer.text = "23:59:59";
				}
				else
				{
					_timeDisplayer.text = string.Format("{0}:{1}:{2}", playTime.Hours.ToString("00"), playTime.Minutes.ToString("00"), playTime.Seconds.ToString("00"));
				}
			}
		}
	}

	private void ResolutionChanged()
	{
		int renderHeight, renderWidth;
		GetResolution(out renderWidth, out renderHeight);

		// reset render texture
		if (RenderTexture != null)
		{
			RenderTexture.Release();
		}
		// The old texture was released just above; the new one has a 24-bit depth buffer and no
		// mipmaps.
		RenderTexture = new RenderTexture(renderWidth, renderHeight, 24);
		RenderTexture.useMipMap = false;
		RenderTexture.wrapMode = TextureWrapMode.Clamp;
		RenderTexture.Create();

		_renderPlane.renderer.material.mainTexture = RenderTexture;
		CameraAspectRatio = (float)renderWidth / (float)renderHeight;
		ScreenAspectRatio = (float)Screen.width / (float)Screen.height;
		// Plane width scales with the screen aspect while height stays fixed, so a 16:9 screen
		// gives an x scale of about 0.178.
		_renderPlane.localScale = new Vector3(ScreenAspectRatio * 0.1f, 0.1f, 0.1f);

		// do callback
		if (AspectRatioChanged != null)
		{
			AspectRatioChanged(this);
		}
	}

	/// <summary>
	/// Height is fixed (576 when IsOuya.WellIsIt is true, else 720) and width follows the screen
	/// aspect, snapped to a multiple of 8 when within 2 of one. At 720 high, a 1366x768 screen
	/// gives 1280 directly; a raw 1150 rounds up to 1152; 1148 (remainder 4) is kept and an error
	/// is logged. Ratios near 5:4 always get width 904. Each known ratio matches within 0.05, and
	/// anything else falls back to Aspect16By10.
	/// </summary>
	private void GetResolution(out int width, out int height)
	{
		if (IsOuya.WellIsIt)
		{
			height = 576;
		}
		else
		{
			height = 720;
		}

		float screenAspectRatio = (float)Screen.width / (float)Screen.height;

		int potentialWidth = (int)(height * screenAspectRatio);

		if (Math.Abs(screenAspectRatio - (1280f / 1024f)) < 0.05f)
		{
			width = 904;
		}
		else
		{
			int widthMod = potentialWidth % 8;

			if (widthMod <= 2) // Round down
			{
				width = potentialWidth - widthMod;
			}
			else if (widthMod >= 6) // Round up
			{
				width = potentialWidth + (8 - widthMod);
			}
			else
			{
				Debug.LogError(potentialWidth + " is not close to a number divisible by 8. (height " + height + ", aspectRatio " + screenAspectRatio.ToString(Constants.Culture) + ")", this);
				width = potentialWidth;
			}
		}

		// 0 == 5:4
		if (Math.Abs(screenAspectRatio - (1280f / 1024f)) < 0.05f)
		{
			AspectRatio = AspectRatios.Aspect5By4;
		}
		// 1 == 4:3
		else if (Math.Abs(screenAspectRatio - (4f / 3f)) < 0.05f)
		{
			AspectRatio = AspectRatios.Aspect4By3;
		}
		// 2 == 3:2
		else if (Math.Abs(screenAspectRatio - (1.5f)) < 0.05f)
		{
			AspectRatio = AspectRatios.Aspect3By2;
		}
		// 3 == 8:5
		else if (Math.Abs(screenAspectRatio - (1.6f)) < 0.05f)
		{
			AspectRatio = AspectRatios.Aspect16By10;
		}
		// 4 == 16:9
		else if (Math.Abs(screenAspectRatio - (16f / 9f)) < 0.05f)
		{
			AspectRatio = AspectRatios.Aspect16By9;
		}
		else
		{
			AspectRatio = AspectRatios.Aspect16By10;
		}
	}
}
