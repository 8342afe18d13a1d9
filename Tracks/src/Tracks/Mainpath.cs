using Core;

namespace Tracks
{
	/// <summary>
	/// A track of some rooms of the main path. Unless it is ambience, it shares the overworld
	/// regions' timeline: when it ends, they go on from where it stopped.
	/// </summary>
	public class Mainpath : Rooms
	{
		bool ambiance;

		/// <param name="beach">Set only for the beach ambience; what it changed is not known, and
		/// nothing reads it.</param>
		public Mainpath(string zoneName, string trackName, Point[] roomIndices, bool beach, bool ambiance, float volume = 1f)
			: base(zoneName, trackName, roomIndices, volume)
		{
			this.ambiance = ambiance;
		}

		public override void End()
		{
			if (!ambiance)
			{
				Services.AudioManager.MusicPlayer.Tracks["EASTERN"].StartAtSample = Source.timeSamples;
				Services.AudioManager.MusicPlayer.Tracks["WESTERN"].StartAtSample = Source.timeSamples;
				Services.AudioManager.MusicPlayer.Tracks["SWAMP"].StartAtSample = Source.timeSamples;
			}
			base.End();
		}
	}
}
