using System.Collections.Generic;
using UnityEngine;
using Core;

/// <summary>
/// Plays the game's sound effects from their prefab AudioSources, each on an audio layer whose
/// sounds pause while another layer is active, and owns the MusicPlayer.
/// </summary>
public class AudioManager : MonoBehaviour, IUpdatable
{
	public enum AudioLayer
	{
		World,
		Map,
		PauseMenu,
		Chest,
		Tippsie,
		Cutscene
	}

	static float soundMultiplier = 1f;
	/// <summary>
	/// Sound effect volume, clamped to 0..1 like MusicPlayer.MusicMultiplier.
	/// </summary>
	public static float SoundMultiplier
	{
		get { return soundMultiplier; }
		set { soundMultiplier = Mathf.Clamp(value, 0f, 1f); }
	}

	/// <summary>
	/// Maps a world position into the plane the listener hears in: the sprite depth is dropped.
	/// </summary>
	public static Vector3 ToAudioPosition(Vector3 worldPos)
	{
		return new Vector3(worldPos.x, worldPos.y, 0f);
	}

	public static void SetDepth(Transform t)
	{
		t.position = ToAudioPosition(t.position);
	}

	public MusicPlayer MusicPlayer { get; private set; }

	List<KeyValuePair<AudioSource, AudioLayer>> playing = new List<KeyValuePair<AudioSource, AudioLayer>>();
	List<AudioSource> pausedSounds = new List<AudioSource>();
	/// <summary>
	/// When each limit key last played, so a key plays at most once within its interval.
	/// </summary>
	Dictionary<string, float> lastPlayed = new Dictionary<string, float>();
	bool musicStarted;

	public int UpdateOrder
	{
		get { return StartOrder; }
	}

	public int StartOrder
	{
		get { return Constants.StartupOrder.AudioManager; }
	}

	void Awake()
	{
		UpdateManager.Add(this);
	}

	/// <summary>
	/// Runs after Services has built the world, which the MusicPlayer registers with.
	/// </summary>
	public void Initialize()
	{
		MusicPlayer = new MusicPlayer();
		MusicPlayer.Initialize();
	}

	public void Cleanup()
	{
	}

	/// <summary>
	/// Once the player has spawned, starts the music of its zone and room.
	/// </summary>
	public void Tick()
	{
		if (!musicStarted && Services.World.ActiveRoomID != null)
		{
			musicStarted = true;
			MusicPlayer.PlayerStart(Services.World.ActiveZone.Name, Services.World.ActiveFloor.Index, Services.World.ActiveRoomID.Data.Index);
		}
	}

	public void LateTick()
	{
	}

	/// <summary>
	/// Pauses the sounds of the other layers and resumes those of this one.
	/// </summary>
	public void SwitchLayer(AudioLayer layer)
	{
		playing.RemoveAll(s => s.Key == null);
		foreach (KeyValuePair<AudioSource, AudioLayer> sound in playing)
		{
			if (sound.Value != layer && sound.Key.isPlaying)
			{
				sound.Key.Pause();
				pausedSounds.Add(sound.Key);
			}
			else if (sound.Value == layer && pausedSounds.Remove(sound.Key))
			{
				sound.Key.Play();
			}
		}
	}

	/// <summary>
	/// Plays one of the sounds at the position and returns the instance; the caller stops and
	/// destroys it.
	/// </summary>
	public AudioSource Play(AudioSource[] sounds, Vector3 position, AudioLayer layer = AudioLayer.World)
	{
		AudioSource source = Create(sounds[Random.Range(0, sounds.Length)], position, layer);
		source.Play();
		return source;
	}

	public AudioSource Play(AudioSource[] sounds, AudioLayer layer = AudioLayer.World)
	{
		return Play(sounds, sounds[0].transform.position, layer);
	}

	public AudioSource Play(AudioSource sound, Vector3 position, AudioLayer layer = AudioLayer.World)
	{
		return Play(new AudioSource[] { sound }, position, layer);
	}

	public AudioSource Play(AudioSource sound, AudioLayer layer = AudioLayer.World)
	{
		return Play(new AudioSource[] { sound }, sound.transform.position, layer);
	}

	/// <summary>
	/// Plays one of the sounds once from startTime and destroys it when done. A sound with a
	/// limitKey is skipped if the same key played less than limitInterval seconds ago.
	/// </summary>
	public void PlayOneShot(AudioSource[] sounds, Vector3 position, AudioLayer layer = AudioLayer.World, float startTime = 0f, string limitKey = null, float limitInterval = 0f)
	{
		if (limitKey != null)
		{
			float last;
			if (lastPlayed.TryGetValue(limitKey, out last) && Time.time - last < limitInterval)
			{
				return;
			}
			lastPlayed[limitKey] = Time.time;
		}

		AudioSource source = Create(sounds[Random.Range(0, sounds.Length)], position, layer);
		source.loop = false;
		source.Play();
		source.time = startTime;
		Destroy(source.gameObject, source.clip.length - startTime);
	}

	public void PlayOneShot(AudioSource[] sounds, AudioLayer layer = AudioLayer.World, float startTime = 0f, string limitKey = null, float limitInterval = 0f)
	{
		PlayOneShot(sounds, sounds[0].transform.position, layer, startTime, limitKey, limitInterval);
	}

	public void PlayOneShot(AudioSource sound, Vector3 position, AudioLayer layer = AudioLayer.World, float startTime = 0f)
	{
		PlayOneShot(new AudioSource[] { sound }, position, layer, startTime);
	}

	public void PlayOneShot(AudioSource sound, AudioLayer layer = AudioLayer.World, float startTime = 0f)
	{
		PlayOneShot(new AudioSource[] { sound }, sound.transform.position, layer, startTime);
	}

	/// <summary>
	/// Instantiates the prefab source at the position in audio space, at the sound volume.
	/// </summary>
	AudioSource Create(AudioSource prefab, Vector3 position, AudioLayer layer)
	{
		AudioSource source = (AudioSource)Instantiate(prefab, ToAudioPosition(position), Quaternion.identity);
		source.volume = prefab.volume * SoundMultiplier;
		playing.RemoveAll(s => s.Key == null);
		playing.Add(new KeyValuePair<AudioSource, AudioLayer>(source, layer));
		return source;
	}
}
