/*
 * Zone track for an overworld region. Entering its zone begins it from Waiting or FadeOut. When it
 * leaves while playing or fading in, it copies its current sample position into the StartAtSample
 * of the EASTERN, WESTERN, SWAMP and MAINPATH tracks before ending, so the regional track that
 * starts next can pick up at that point.
 */
using UnityEngine;
using Core;

namespace Tracks
{
	public class Overworld : Zone
	{
		public Overworld(string zoneName, string trackName, float volume = 1f)
			: base(zoneName, trackName, volume)
		{
		}

		public override void OnZoneChange(string zoneName, int floor, Point room)
		{
			if (zoneName.ToUpper() == this.name)
			{
				if (this.state == State.Waiting || this.state == State.FadeOut)
				{
					this.Begin();
				}
			}
			else
			{
				if (this.state == State.Playing || this.state == State.FadeIn)
				{
					// recreate timesamples for other overworld regions
					Services.AudioManager.MusicPlayer.Tracks["EASTERN"].StartAtSample = this.Source.timeSamples;
					Services.AudioManager.MusicPlayer.Tracks["WESTERN"].StartAtSample = this.Source.timeSamples;
					Services.AudioManager.MusicPlayer.Tracks["SWAMP"].StartAtSample = this.Source.timeSamples;
					Services.AudioManager.MusicPlayer.Tracks["MAINPATH"].StartAtSample = this.Source.timeSamples;
					
					this.End();
				}
			}
		}
	}
}
