// Stand-in for the Unity engine (UnityEngine): audio sources and clips, legacy animation. No sound is made.

namespace UnityEngine
{
	public class AudioClip : Object { }

	/// <summary>Plays from Play to Stop; timeSamples advance 44100/60 a frame while it plays.</summary>
	public class AudioSource : Behaviour
	{
		private bool paused;

		public bool isPlaying { get; private set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public int timeSamples { get; set; }
		public AudioClip clip { get; set; }
		/// <summary>Playback position in seconds, kept with timeSamples at 44100 a second.</summary>
		public float time { get { return timeSamples / 44100f; } set { timeSamples = (int)(value * 44100f); } }

		public void Play()
		{
			if (!paused) timeSamples = 0;
			paused = false;
			isPlaying = true;
			Engine.Playing(this);
		}
		public void Stop() { isPlaying = false; paused = false; timeSamples = 0; }
		public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
	}

	/// <summary>Legacy animation component; keeps whether it plays.</summary>
	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool playAutomatically { get; set; } = true;
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}
}
