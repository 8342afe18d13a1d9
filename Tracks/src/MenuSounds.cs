/*
 * Exposes three menu sound sources, set in the inspector, through static properties filled in
 * Awake, so any script can call Play.
 */
using UnityEngine;

public class MenuSounds : MonoBehaviour
{
	
	[SerializeField]
	AudioSource _backSound;
	[SerializeField]
	AudioSource _browseSound;
	[SerializeField]
	AudioSource _progressSound;

	public static AudioSource BackSound
	{
		get;
		private set;
	}

	public static AudioSource BrowseSound
	{
		get;
		private set;
	}

	public static AudioSource ProgressSound
	{
		get;
		private set;
	}

	void Awake()
	{
		BackSound = _backSound;
		BrowseSound = _browseSound;
		ProgressSound = _progressSound;
	}

	public static void Play(AudioSource src)
	{
		// Plays by cloning the source at the main camera and destroying the clone 0.3 seconds
		// later, which also cuts any longer sound.
		GameObject.Destroy( (GameObject.Instantiate(src, Camera.mainCamera.transform.position, Quaternion.identity) as AudioSource).gameObject, .3f);
	}
}
