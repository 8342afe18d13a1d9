using System;
using System.Collections;
using UnityEngine;
using Coroutines;
using Random = UnityEngine.Random;

/// <summary>
/// Starts the dialogue cutscenes. Callers may trigger every frame: a cutscene plays once per
/// profile, and not while another one runs. The camera pans to the cutscene and back in the
/// pre-cutscene mode; its way back hands the game back.
/// </summary>
public class CutsceneManager : MonoBehaviour
{
	/// <summary>
	/// The cutscene prefab of an id and variant.
	/// </summary>
	[Serializable]
	public class Entry
	{
		public int ID;
		public string Variant = string.Empty;
		public CutsceneController Prefab;
	}

	[SerializeField]
	private Entry[] _cutscenes;

	private ICoroutineID starting;
	private CutsceneController running;
	private bool playing;

	/// <param name="position">Where the camera pans to before the cutscene; null keeps it on the
	/// player.</param>
	/// <param name="variant">Picks one of the id's cutscenes.</param>
	/// <param name="frequency">The chance of starting on this call.</param>
	public void Trigger(int cutsceneID, Vector3? position = null, string variant = "", float frequency = 1f)
	{
		if (starting != null || running != null || Profile.ActiveProfile.IsCutsceneWatched(cutsceneID) || Random.value >= frequency)
		{
			return;
		}

		foreach (Entry entry in _cutscenes)
		{
			if (entry.ID == cutsceneID && entry.Variant == variant)
			{
				Profile.ActiveProfile.SetCutsceneWatched(cutsceneID, true);
				Pauser.PreCutscene();
				if (position != null)
				{
					Services.WorldCamera.MoveCameraTo(position.Value, 1f);
				}
				starting = Services.CoroutineManager.StartCoroutine(Begin(entry.Prefab), layer: CoroutineLayer.Cutscene);
				return;
			}
		}
	}

	/// <summary>
	/// The cutscene appears once the camera has arrived.
	/// </summary>
	private IEnumerator Begin(CutsceneController prefab)
	{
		while (Services.WorldCamera.IsInCutscene)
		{
			yield return null;
		}
		running = (CutsceneController)Instantiate(prefab);
		playing = true;
		starting = null;
	}

	/// <summary>
	/// Once the cutscene has cleaned up, the camera's return to the player runs.
	/// </summary>
	private void Update()
	{
		if (playing && running == null)
		{
			playing = false;
			Pauser.PreCutscene();
		}
	}
}
