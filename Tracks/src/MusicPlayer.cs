using System.Collections.Generic;
using UnityEngine;
using Core;
using World.Interfaces;
using World;
using World.Implementations;

/// <summary>
/// Owns every music and ambience track and forwards world events to them. Tracks themselves decide
/// whether an event starts or ends them.
/// </summary>
public class MusicPlayer : IWorldObject
{
	/// <summary>
	/// Keyed by an ID that boss IDs, Overworld and the "_AMB" suffix check all depend on. Renaming
	/// a key breaks those lookups.
	/// </summary>
	public Dictionary<string, Tracks.Base> Tracks { get; private set; }
	private static float _musicMultiplier = 1f;
	public static float MusicMultiplier
	{
		get
		{
			return _musicMultiplier;
		}
		set
		{
			// Clamped to 0..1, so a value of 1.5 is stored as 1. The setter then pushes the new
			// level to every track at once, and only tracks in Playing pick it up.
			_musicMultiplier = Mathf.Clamp(value, 0f, 1f);
			
			// The setter can run before the audio manager exists, so the per-track refresh is
			// skipped then. The clamped value is still stored.
			if (Services.AudioManager != null)
			{
				foreach (KeyValuePair<string, Tracks.Base> pair in Services.AudioManager.MusicPlayer.Tracks)
				{
					pair.Value.RefreshVolume();
				}
			}
		}
	}
	private List<string> previousTracks = new List<string>();

	public void Initialize()
	{
		// Constructor arguments: zone name matched on zone changes, clip name, volume, then
		// type-specific data. Several keys share a clip, and ambience keys may listen to a
		// different zone than their key suggests.
		Tracks = new Dictionary<string, Tracks.Base>();
		Tracks.Add("ITAN_AMB", new Tracks.Zone("ITAN", "Itan Ambiance", 0.7f));
		// The extra 600 is a timeout, so this track plays once and then restarts 600 seconds after
		// it stops, instead of looping.
		Tracks.Add("ITAN", new Tracks.Zone("ITAN", "Itan", 0.3f, 600f));
		Tracks.Add("BEACH_AMB", new Tracks.Mainpath("MAINPATH", "Beach Ambiance", new Point[] { new Point(3, 4) }, true, true, 1f));
		Tracks.Add("MAINPATH_AMB", new Tracks.Mainpath("MAINPATH", "Field Ambiance", new Point[] { new Point(3, 2), new Point(3, 3), new Point(3, 4), new Point(4, 2) }, false, true, 0.5f));
		Tracks.Add("MAINPATH", new Tracks.Mainpath("MAINPATH", "Overworld Main", new Point[] { new Point(3, 2), new Point(3, 3), new Point(3, 4) }, false, false, 0.4f));
		Tracks.Add("EASTERN_AMB", new Tracks.Zone("EASTERN", "Field Ambiance", 0.5f));
		Tracks.Add("EASTERN", new Tracks.Overworld("EASTERN", "Overworld Forest", 0.4f));
		Tracks.Add("WESTERN_AMB", new Tracks.Zone("WESTERN", "Field Ambiance", 0.5f));
		Tracks.Add("WESTERN", new Tracks.Overworld("WESTERN", "Overworld Mountain", 0.4f));
		Tracks.Add("SWAMP_AMB", new Tracks.Zone("SWAMP", "Swamp Ambiance", 0.5f));
		Tracks.Add("SWAMP", new Tracks.Overworld("SWAMP", "Overworld Swamp", 0.4f));
		Tracks.Add("CASTLE_AMB", new Tracks.Floor("CASTLE1", "Castle Ambiance", 0.8f));
		Tracks.Add("CASTLETOP_AMB", new Tracks.Floor("CASTLE2", "Castle Top Ambiance", 0.8f));
		Tracks.Add("CASTLE", new Tracks.Zone("CASTLE", "Castle", 0.55f));
		Tracks.Add("ICE_AMB", new Tracks.Zone("ICE", "Temple Ambiance", 0.5f));
		Tracks.Add("ICE", new Tracks.Floor("ICE2", "Ice Tomb", 0.6f));
		Tracks.Add("ICE2", new Tracks.Floor("ICE1", "Ice Tomb 2", 0.6f));
		Tracks.Add("VOLCANO_AMB", new Tracks.Zone("VOLCANO", "Volcano Ambiance", 0.5f));
		Tracks.Add("VOLCANO", new Tracks.Zone("FIRE", "Volcano", 0.525f));
		Tracks.Add("FOREST_AMB", new Tracks.Zone("PORTAL", "Forest Ambiance", 0.4f));
		Tracks.Add("PORTAL", new Tracks.Zone("PORTAL", "Forest", 0.8f));
		Tracks.Add("CAVE_AMB", new Tracks.Zone("TUTORIAL", "Cave Ambiance", 1f));
		Tracks.Add("TUTORIAL", new Tracks.Zone("TUTORIAL", "Tutorial", 0.83f));
		Tracks.Add("CAVE", new Tracks.Zone("CAVE", "Tutorial", 0.83f));
		Tracks.Add("HIDDENWEST", new Tracks.Zone("HIDDENWEST", "Tutorial", 0.83f));
		Tracks.Add("HIDDENEAST", new Tracks.Zone("HIDDENEAST", "Tutorial", 0.83f));
		Tracks.Add("HIDDENSWAMP", new Tracks.Zone("HIDDENSWAMP", "Tutorial", 0.83f));
		// The third argument names the track that Boss begins again when the boss track ends.
		Tracks.Add("ICEBOSS", new Tracks.Boss("ICEBOSS", "Ice Boss", "ICE", 0.6f));
		Tracks.Add("FIREBOSS", new Tracks.Boss("FIREBOSS", "Fire Boss", "VOLCANO", 0.6f));
		Tracks.Add("PORTALBOSS", new Tracks.Boss("PORTALBOSS", "Portal Boss", "PORTAL", 0.6f));
		Tracks.Add("FINALBOSS", new Tracks.Boss("FINALBOSS", "Final Boss", "CASTLE", 0.525f));
		Tracks.Add("MASTERBOSS", new Tracks.Boss("MASTERBOSS", "Master Boss", "TUTORIAL", 0.6f));
		Tracks.Add("MASTER", new Tracks.Zone("MASTER", "Master Cave", 0.65f));

		// Registers with the world so the transition callbacks below are invoked.
		Services.World.AddObject(this);
	}
	
	public void OnDestroy()
	{
		
	}
	
	/// <summary>
	/// Adds 1 to floor here and in ZoneTransitionBegin but not in ZoneChange. Callers of ZoneChange
	/// must pass the already-adjusted floor.
	/// </summary>
	public void PlayerStart(string zone, int floor, Point room)
	{
		foreach (KeyValuePair<string, Tracks.Base> pair in Tracks)
		{
			// request a start for all tracks anyway; section tracks should not care
			pair.Value.OnZoneChange(zone, floor + 1, room);
		}
	}

	/// <summary>
	/// Unknown IDs are only logged, so a boss without a track spawns silently.
	/// </summary>
	public void BossSpawn(string bossID)
	{
		if (Tracks.ContainsKey(bossID))
		{
			if (!Tracks[bossID].IsOngoing)
			{
				Tracks[bossID].Begin();
			}
		}
		else
		{
			Debug.Log(string.Format("Music player doesn't contains the [{0}] track.", bossID));
		}
	}
	
	public void StopAllMusic(bool stopAmbiance = false)
	{
		// Replaces the remembered set, so two stops in a row leave only the second call's tracks
		// to restart.
		previousTracks = new List<string>();
		foreach (KeyValuePair<string, Tracks.Base> pair in Tracks)
		{
			if (stopAmbiance)
			{
				if (pair.Value.IsOngoing)
				{
					pair.Value.End();
					
					previousTracks.Add(pair.Key);
				}
			}
			else
			{
				// Ambience is recognised only by "_AMB" in the key. A key without that suffix is
				// treated as music and stopped.
				if (!pair.Key.Contains("_AMB") && pair.Value.IsOngoing)
				{
					pair.Value.End();
					
					previousTracks.Add(pair.Key);
				}
			}
		}
	}

	/// <summary>
	/// Restarts whatever the last StopAllMusic ended, skipping keys in ignoreList. The list is
	/// cleared either way, so skipped tracks are forgotten rather than deferred.
	/// </summary>
	public void RestartPreviousTracks(string[] ignoreList = null)
	{
		// can use this if you want to restart the tracks
		if (ignoreList == null)
		{
			foreach (string previous in previousTracks)
			{
				// Begin is called even if a zone change has meanwhile started or ended the track.
				Tracks[previous].Begin();
			}
			previousTracks.Clear();
		}
		else {
			foreach (string previous in previousTracks)
			{
				bool isSkip = false;
				
				for (int i = 0; i < ignoreList.Length; i++) {
					if (previous == ignoreList[i]) {
						isSkip = true;
						break;
					}
				}
				if (isSkip)
					continue;
				
				Tracks[previous].Begin();
			}
			previousTracks.Clear();
		}
	}

	public void BossDied(string bossID)
	{
		if (Tracks.ContainsKey(bossID))
		{
			if (Tracks[bossID].IsOngoing)
			{
				Tracks[bossID].End();
			}
		}
		else
		{
			Debug.Log(string.Format("Music player doesn't contains the [{0}] track.", bossID));
		}
	}
	
	/// <summary>
	/// Signal a zone change. Fades out all zone tracks that aren't zoneName. Area tracks ignore
	/// zone changes and are kept going unless END is called.
	/// </summary>
	/// <param name='zoneName'>
	/// Zone name.
	/// </param>
	public void ZoneChange(string zoneName, int floor, Point room)
	{
		foreach (KeyValuePair<string, Tracks.Base> pair in Tracks)
		{
			// request a start for all tracks anyway; section tracks should not care
			pair.Value.OnZoneChange(zoneName.ToUpper(), floor, room);
		}
	}
	
	/// <summary>
	/// Fires before a room transition begins. This happens as soon as a transportation object is triggered.
	/// Fade out / end tracks in this function.
	/// This is where effects meant for the whole screen should be begun in order to obscure loading time.
	/// </summary>
	/// <param name="triggeredObject">Triggered object that spawned the transition (if there was one)</param>
	public void PreRoomTransitionBegin(ITransportationObject triggeredObject, bool restartingRoom)
	{
		string tZoneName;
		Point tRoomID;
		
		// A missing target outside the load menu means a return to the hub: zone ITAN, room (0,0).
		// When the room is only restarting, the music is left untouched.
		if (triggeredObject.Target == null && triggeredObject.TransportationType != TransportationObjectType.LoadMenu)
		{
			if (!restartingRoom)
			{
				tZoneName = "ITAN";
				tRoomID = Point.Zero;
			}
			else
			{
				return;
			}
		}
		else
		{
			tZoneName = triggeredObject.RoomID.Data.Floor.Zone.Name;
			// For the load menu with no target, the trigger's own room is used.
			if (triggeredObject.Target == null)
			tRoomID = triggeredObject.RoomID.Data.Index;
			else tRoomID = triggeredObject.Target.RoomID.Data.Index;
		}
		
		foreach (KeyValuePair<string, Tracks.Base> pair in Tracks)
		{
			// request a start for all tracks anyway; section tracks should not care
			pair.Value.OnRoomChange(tZoneName.ToUpper(), tRoomID);
		}
	}
	
	/// <summary>
	/// Fires while the room transition was in progress; overlaps with ZoneTransitionFadeOut.
	/// </summary>
	/// <param name="f">time passed in seconds</param>
	public void PreRoomTransitionTick(float f)
	{
		
	}
	
	/// <summary>
	/// Fires before the room has been unloaded. Nearly all objects still exist.
	/// Fade out / end tracks in this function.
	/// This is where effects meant for the whole screen should be begun in order to obscure loading time.
	/// </summary>
	public void PreRoomTransitionEnd()
	{
		
	}
	
	/// <summary>
	/// Fires right before the room transition begins.
	/// </summary>
	/// <param name="triggeredObject">object that spawned the transition (if there was one)</param>
	public void RoomTransitionBegin(ITransportationObject triggeredObject)
	{
	}
	
	/// <summary>
	/// Fires while the room transition was in progress; overlaps with ZoneTransitionFadeOut.
	/// </summary>
	/// <param name="f">time passed in seconds</param>
	public void RoomTransitionTick(float f)
	{
		
	}
	
	/// <summary>
	/// Fires after the room has been unloaded. No objects are left.
	/// </summary>
	public void RoomTransitionEnd()
	{
		
	}
		
	/// <summary>
	/// Fires when fade zone transitions are begun.
	/// Note: if no room was loaded before, triggeredObject is null.
	/// </summary>
	/// <param name="triggeredObject">object that spawned the transition (if there was one)</param>
	public void ZoneTransitionBegin(ITransportationObject triggeredObject, bool restartingRoom)
	{
		string tZoneName = string.Empty;
		
		TransportationObjectHolder holder = triggeredObject as TransportationObjectHolder;
		
		// Same hub fallback as PreRoomTransitionBegin, but saving and a holder flagged
		// IsReallyReload also use the trigger's own room. Without a target, as when restarting,
		// the floor and room are the trigger's own.
		if (triggeredObject.Target == null && triggeredObject.TransportationType != TransportationObjectType.LoadMenu && triggeredObject.TransportationType != TransportationObjectType.Saving
							&& (holder == null || !holder.IsReallyReload))
		{
			tZoneName = "ITAN";
		}
		else
		{
			if (restartingRoom || triggeredObject.Target == null)
			tZoneName = triggeredObject.RoomID.Data.Floor.Zone.Name;
			else tZoneName = triggeredObject.Target.RoomID.Data.Floor.Zone.Name;
		}
		int tFloor = 0;
		if (restartingRoom || triggeredObject.Target == null)
		tFloor = triggeredObject.RoomID.Data.Floor.Index; 
		else tFloor = triggeredObject.Target.RoomID.Data.Floor.Index; 
		Point tRoomID;
		if (restartingRoom || triggeredObject.Target == null)
		tRoomID = triggeredObject.RoomID.Data.Index;
		else tRoomID = triggeredObject.Target.RoomID.Data.Index;
			
		// Floor is shifted to 1-based here, matching PlayerStart.
		ZoneChange(tZoneName, tFloor+1, tRoomID);
	}
	
	/// <summary>
	/// Fires while zone fade transition was in progress.
	/// </summary>
	/// <param name="f">time passed in seconds</param>
	public void ZoneTransitionFadeOutTick(float f)
	{
		
	}
	
	/// <summary>
	/// Fires after the room has been unloaded, before life objects are loaded.
	/// </summary>
	public void ZoneTransitionFadeOutEnd()
	{
		
	}
	
	/// <summary>
	/// Fires when the room is about to load something.
	/// </summary>
	public void ZoneTransitionFadeInBegin()
	{
		
	}
	
	/// <summary>
	/// Fires while fade in phase of the zone transition is in progress.
	/// </summary>
	/// <param name="f">time passed in seconds</param>
	public void ZoneTransitionFadeInTick(float f)
	{
		
	}
	
	/// <summary>
	/// Fires after the room is completely loaded.
	/// </summary>
	public void ZoneTransitionEnd()
	{
		
	}
}
