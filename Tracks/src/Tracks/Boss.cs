using Core;

namespace Tracks
{
	/// <summary>
	/// A boss fight's track. Only the boss begins and ends it (MusicPlayer.BossSpawn/BossDied);
	/// when it ends, the named zone track plays again.
	/// </summary>
	public class Boss : Zone
	{
		string resumeTrackKey;

		public Boss(string bossID, string trackName, string resumeTrackKey, float volume = 1f)
			: base(bossID, trackName, volume)
		{
			this.resumeTrackKey = resumeTrackKey;
		}

		public override void OnZoneChange(string zoneName, int floor, Point room)
		{
		}

		public override void End()
		{
			base.End();
			if (!Services.AudioManager.MusicPlayer.Tracks[resumeTrackKey].IsOngoing)
			{
				Services.AudioManager.MusicPlayer.Tracks[resumeTrackKey].Begin();
			}
		}
	}
}
