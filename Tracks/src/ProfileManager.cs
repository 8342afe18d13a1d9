using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the global profile and the active profile of the selected save slot, and loads and saves
/// them through the platform's save interface. Sits on the "Profile Manager" object, which is
/// kept across scenes.
/// </summary>
public class ProfileManager : MonoBehaviour
{
	/// <summary>
	/// The save slot picked in the main menu, from 1.
	/// </summary>
	public static int SelectedSaveIndex { get; set; }

	public Profile ActiveProfile { get; private set; }

	public GlobalProfile GlobalProfile { get; private set; }

	public IProFileInterface ProFileInterface { get; private set; }

	/// <summary>
	/// True while a save runs; the profile buffers its list changes meanwhile.
	/// </summary>
	public bool IsSaving { get; private set; }

	/// <summary>
	/// Whether the active profile was read from its save file.
	/// </summary>
	public bool SuccessfulLoad
	{
		get { return ProFileInterface.SuccessfulLoad; }
	}

	Coroutines.Manager coroutines;

	void Awake()
	{
		coroutines = new Coroutines.Manager("ProfileCoroutines");
		ProFileInterface = new WindowsProFileInterface();
		ProFileInterface.Start();
		GlobalProfile = new GlobalProfile();
		ProFileInterface.LoadGlobal(GlobalProfile);
		Restart();
	}

	void Update()
	{
		coroutines.Tick();
	}

	void OnDestroy()
	{
		coroutines.Dispose();
	}

	/// <summary>
	/// Makes a new active profile for the selected slot and loads its save file into it, if there
	/// is one.
	/// </summary>
	public void Restart()
	{
		ActiveProfile = new Profile(SelectedSaveIndex, GlobalProfile);
		coroutines.PlayThrough(ProFileInterface.Load(ActiveProfile));
	}

	/// <summary>
	/// Writes the global and the active profile.
	/// </summary>
	/// <param name="immediately">Writes them before returning; otherwise the save is spread over
	/// the next frames.</param>
	/// <param name="inEditor">Passed as true only when run in the editor; nothing reads it.</param>
	public void SaveActive(bool immediately, bool inEditor)
	{
		if (immediately)
		{
			coroutines.PlayThrough(Saving());
		}
		else
		{
			coroutines.StartCoroutine(Saving());
		}
	}

	IEnumerator Saving()
	{
		IsSaving = true;
		yield return ProFileInterface.Save(ActiveProfile, GlobalProfile);
		IsSaving = false;
	}
}
