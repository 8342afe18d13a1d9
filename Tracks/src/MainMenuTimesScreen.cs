/*
 * Shows the profile's four fastest times as text and closes on any of four buttons, calling back
 * the screen that opened it.
 */
using UnityEngine;
using System;

public class MainMenuTimesScreen : MonoBehaviour
{
	public delegate void OnDoneFunc();

	OnDoneFunc onDone;

	[SerializeField]
	TextMesh _all;
	[SerializeField]
	TextMesh _firePortal;
	[SerializeField]
	TextMesh _fireIce;
	[SerializeField]
	TextMesh _portalIce;

	/// <summary>
	/// Zero or less shows dashes. Hundredths come from Milliseconds / 10, so 3725.5 seconds reads
	/// 01:02:05.50; a day or more adds a day count in front.
	/// </summary>
	void SetTime(TextMesh textMesh, float time)
	{
		if(time > 0)
		{
			var ts = TimeSpan.FromSeconds(time);


			if(ts.Days > 0)
			{
				textMesh.text = string.Format("{0}d:{1}:{2}:{3}.{4}", ts.Days.ToString("00"), ts.Hours.ToString("00"), ts.Minutes.ToString("00"), ts.Seconds.ToString("00"), (ts.Milliseconds / 10).ToString("00"));
			}
			else
			{
				textMesh.text = string.Format("{0}:{1}:{2}.{3}", ts.Hours.ToString("00"), ts.Minutes.ToString("00"), ts.Seconds.ToString("00"), (ts.Milliseconds / 10).ToString("00"));
			}
		}
		else
		{
			textMesh.text = "--:--:--.--";
		}
	}

	public void Activate(GlobalProfile profile, OnDoneFunc onDoneFunc)
	{
		Core.Utility.Misc.SetActiveRecursively(gameObject, true);
		onDone = onDoneFunc;

		SetTime(_all, profile.FastestAllItems);
		SetTime(_firePortal, profile.FastestFirePortal);
		SetTime(_fireIce, profile.FastestFireIce);
		SetTime(_portalIce, profile.FastestPortalIce);
	}

	public void Deactivate()
	{
		Core.Utility.Misc.SetActiveRecursively(gameObject, false);
		// onDone is cleared before the call, so a repeated Deactivate does not fire it twice and
		// the callback may set a new one.
		OnDoneFunc callback = onDone;
		onDone = null;
		if(callback != null)
			callback();
	}
	
	void Update()
	{
		if(UnityEngine.Input.GetButtonDown("Attack") || UnityEngine.Input.GetButtonDown("IceWand") || UnityEngine.Input.GetButtonDown("MenuAccept") || UnityEngine.Input.GetButtonDown("MenuBack"))
		{
			MenuSounds.Play(MenuSounds.ProgressSound);
			Deactivate();
		}
		
	}

	void OnDestroy()
	{
	}

}
