using Core;

namespace Tracks
{
	/// <summary>
	/// A track of one floor of a zone, keyed by the zone name and the 1-based floor, e.g. "CASTLE2".
	/// </summary>
	public class Floor : Zone
	{
		public Floor(string zoneFloorName, string trackName, float volume = 1f)
			: base(zoneFloorName, trackName, volume)
		{
		}

		public override void OnZoneChange(string zoneName, int floor, Point room)
		{
			base.OnZoneChange(zoneName + floor, floor, room);
		}
	}
}
