/*
 * A single-clip track tied to a zone name. OnZoneChange begins it from Waiting or FadeOut when the
 * uppercased zone equals its name, and ends it from Playing or FadeIn otherwise. Begin and End
 * call the base, cancel the opposing fade and start their own on the Audio coroutine layer. With a
 * positive Timeout the clip stops looping and TimeoutCheck replays it after a stretch of silence.
 * End stops that timer, and a fade-in that reuses a fading-out source restarts it. A finished
 * fade-out destroys the source and returns it to Waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Coroutines;
using Core;

namespace Tracks
{
	public class Zone : Base
	{
		public float Volume { get; private set; }
		/// <summary>
		/// This is the silence, in seconds, between plays. At 0 the clip just loops; ITAN, for
		/// example, uses 600.
		/// </summary>
		public float Timeout { get; private set; }
		protected AudioSource Source
		{
			get
			{
				return sources[0];
			}
			set
			{
				sources[0] = value;
			}
		}
		
		public Zone(string zoneName, string trackName, float volume = 1f, float timeout = 0f) :
			base(zoneName, new string[] { trackName })
		{
			Volume = volume;
			Timeout = timeout;
			sources = new AudioSource[1];
		}
		
		public override void RefreshVolume()
		{
			if (state == State.Playing)
			{
				Source.volume = Volume * MusicPlayer.MusicMultiplier;
			}
		}
		
		public override void OnZoneChange(string zoneName, int floor, Point room)
		{
			if (zoneName.ToUpper() == name)
			{
				if (state == State.Waiting || state == State.FadeOut)
				{
					Begin();
				}
			}
			else
			{
				if (state == State.Playing || state == State.FadeIn)
				{
					End();
				}
			}
		}
		
		private ICoroutineID fadeInCoroutine;
		private ICoroutineID fadeOutCoroutine;
		private ICoroutineID timeoutCoroutine;
		
		public override void Begin ()
		{
			base.Begin ();
			fadeOutCoroutine.Stop();
			fadeInCoroutine = Services.CoroutineManager.StartCoroutine(FadeIn(), null, CoroutineLayer.Audio);
		}

		IEnumerator FadeIn()
		{
			if (state == State.Waiting)
			{
				Create();
				
				Source.Play();
				Source.timeSamples = this.StartAtSample;
			}
			else if (Timeout > 0f)
			{
				// End stopped the replay timer of the source that is fading back in.
				timeoutCoroutine = Services.CoroutineManager.StartCoroutine(TimeoutCheck(), null, CoroutineLayer.Audio);
			}

			state = State.FadeIn;
			yield return FadeIn(Source, Volume);
			state = State.Playing;
		}
		
		void Create()
		{
			Source = CreateSource(clips[0], true);
			if (Timeout > 0f)
			{
				timeoutCoroutine = Services.CoroutineManager.StartCoroutine(TimeoutCheck(), null, CoroutineLayer.Audio);	
			}
		}
		
		/// <summary>
		/// Set to Timeout when each check starts and after every replay.
		/// </summary>
		float timeoutCounter;
		
		public override void End()
		{
			base.End ();
			// Stopped so the timer cannot call Play on a source that is fading out to be
			// destroyed.
			timeoutCoroutine.Stop();
			fadeInCoroutine.Stop();
			// A fade-out already running gives way to this one, so only one destroys the source.
			fadeOutCoroutine.Stop();
			fadeOutCoroutine = Services.CoroutineManager.StartCoroutine(FadeOut(), null, CoroutineLayer.Audio);
		}
		
		IEnumerator FadeOut()
		{
			state = State.FadeOut;
			yield return FadeOut(Source);
			state = State.Waiting;
			
			Destroy();            
		}
		
		IEnumerator TimeoutCheck()
		{
			// Looping is turned off so the clip ends, isPlaying becomes false and the countdown
			// can run.
			Source.loop = false;
			timeoutCounter = Timeout;
			while (true)
			{
				yield return null;
				if (!Source.isPlaying)
				{
					// The counter drops by Time.fixedDeltaTime once per frame. For example, with a
					// step of 0.02 and a Timeout of 600, it takes more than 30000 silent frames
					// before the clip is replayed.
					if ((timeoutCounter -= Time.fixedDeltaTime) < 0f)
					{
						Source.Play();
						timeoutCounter = Timeout;
					}
				}
			}
		}
		
		void Destroy()
		{
			UnityEngine.Object.Destroy(Source.gameObject);
			Source = null;
		}
	}
}
