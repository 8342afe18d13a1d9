/*
 * A track bound to a zone name and a set of room coordinates that plays one looping clip.
 * OnZoneChange and OnRoomChange begin it when the zone matches and the room is in RoomIndices, and
 * end it otherwise. OnZoneChange begins only from Waiting and ends from any other state, while
 * OnRoomChange also revives a fading-out source and ends only a playing or fading-in one. Begin
 * and End cancel each other's fade and run their own on the Audio coroutine layer, and a finished
 * fade-out destroys the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Coroutines;
using Core;

namespace Tracks
{
	public class Rooms : Base
	{
		public float Volume { get; private set; }
		public Point[] RoomIndices { get; private set; }
		/// <summary>
		/// Wraps sources[0], so the constructor must allocate the one-slot array before any access.
		/// </summary>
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
		
		public Rooms(string zoneName, string trackName, Point[] roomIndices, float volume = 1f) :
			base(zoneName, new string[] { trackName })
		{
			Volume = volume;
			RoomIndices = roomIndices;
			
			sources = new AudioSource[1];
		}
		
		public override void RefreshVolume()
		{
			if (state == State.Playing)
			{
				// Only a Playing source is set here. For example, a Volume of 0.4 with a
				// multiplier of 0.5 gives 0.2.
				Source.volume = Volume * MusicPlayer.MusicMultiplier;
			}
		}
		
		protected bool ContainsRoom(Point roomIndex)
		{
			foreach (Point index in RoomIndices)
			{
				// Rooms are matched by their X and Y coordinates.
				if (index.X == roomIndex.X && index.Y == roomIndex.Y)
				return true;
			}

			return false;
		}

		public override void OnZoneChange(string zoneName, int floor, Point room)
		{
			if (zoneName == name && ContainsRoom(room))
			{
				if (state == State.Waiting)
				{
					Begin();
				}
			}
			else
			{
				if (state != State.Waiting)
				{
					End();
				}
			}
		}

		public override void OnRoomChange(string zoneName, Point room)
		{
			if (zoneName == name && ContainsRoom(room))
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
		
		public override void Begin ()
		{
			// Stopping the fade-out first keeps it from destroying a source that this fade-in may
			// reuse.
			fadeOutCoroutine.Stop();
			fadeInCoroutine = Services.CoroutineManager.StartCoroutine(FadeIn(), null, CoroutineLayer.Audio);
		}

		IEnumerator FadeIn()
		{
			if (state == State.Waiting)
			{
				Create();
				
				Source.Play();
				// Set after Play, so playback starts from StartAtSample, for example a position
				// copied in by an Overworld track.
				Source.timeSamples = this.StartAtSample;
			}

			state = State.FadeIn;
			yield return FadeIn(Source, Volume);
			state = State.Playing;
		}
		
		void Create()
		{
			Source = CreateSource(clips[0], true);
		}
		
		public override void End()
		{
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
			
			// The state is already Waiting, so the next fade-in creates a new source.
			Destroy();            
		}
		
		void Destroy()
		{
			UnityEngine.Object.Destroy(Source.gameObject);
			Source = null;
		}
	}
}
