using System.Collections;
using UnityEngine;
using Core;

namespace Tracks
{
	/// <summary>
	/// A music or ambience track of the MusicPlayer. Subclasses decide on zone and room changes
	/// whether to begin or end; the fades run on the Audio coroutine layer.
	/// </summary>
	public abstract class Base
	{
		/// <summary>
		/// Seconds a fade in or out takes.
		/// </summary>
		const float FadeTime = 1f;

		protected enum State
		{
			Waiting,
			FadeIn,
			Playing,
			FadeOut
		}

		/// <summary>
		/// The zone or room key, compared upper case.
		/// </summary>
		protected string name;
		protected State state;
		protected AudioSource[] sources;
		protected AudioClip[] clips;

		protected Base(string name, string[] trackNames)
		{
			this.name = name;
			clips = new AudioClip[trackNames.Length];
			for (int i = 0; i < trackNames.Length; i++)
			{
				clips[i] = Constants.Compositions.GetTrack(trackNames[i]);
			}
		}

		/// <summary>
		/// The sample a new source starts playing at; the overworld tracks share one timeline
		/// through it.
		/// </summary>
		public int StartAtSample { get; set; }

		public bool IsOngoing
		{
			get { return state != State.Waiting; }
		}

		public virtual void Begin()
		{
		}

		public virtual void End()
		{
		}

		public virtual void RefreshVolume()
		{
		}

		public virtual void OnZoneChange(string zoneName, int floor, Point room)
		{
		}

		public virtual void OnRoomChange(string zoneName, Point room)
		{
		}

		/// <summary>
		/// The source's object is named "bg_..." so that the Pauser keeps background music playing.
		/// </summary>
		protected AudioSource CreateSource(AudioClip clip, bool loop)
		{
			AudioSource source = new GameObject("bg_" + name).AddComponent<AudioSource>();
			source.clip = clip;
			source.loop = loop;
			source.volume = 0f;
			return source;
		}

		/// <summary>
		/// Ramps the volume from where it is up to volume times the music multiplier.
		/// </summary>
		protected IEnumerator FadeIn(AudioSource source, float volume)
		{
			float start = source.volume;
			for (float t = 0f; t < FadeTime; t += Constants.Elapsed)
			{
				source.volume = Mathf.SmoothStep(start, volume * MusicPlayer.MusicMultiplier, t / FadeTime);
				yield return null;
			}
			source.volume = volume * MusicPlayer.MusicMultiplier;
		}

		protected IEnumerator FadeOut(AudioSource source)
		{
			float start = source.volume;
			for (float t = 0f; t < FadeTime; t += Constants.Elapsed)
			{
				source.volume = Mathf.SmoothStep(start, 0f, t / FadeTime);
				yield return null;
			}
			source.volume = 0f;
			source.Stop();
		}
	}
}
