using System.Collections.Generic;
using World.Interfaces;

/// <summary>
/// Holds the list entries a profile gains while it is being saved, when its lists must not
/// change; Profile.Tick appends them once the save is done.
/// </summary>
public class ProfileBuffer
{
	List<Profile.Timer> timers = new List<Profile.Timer>();
	List<int> warps = new List<int>();
	List<RoomVariable<bool>> chests = new List<RoomVariable<bool>>();
	List<RoomVariable<int>> triggers = new List<RoomVariable<int>>();
	List<RoomVariable<bool>> rooms = new List<RoomVariable<bool>>();

	public bool IsEmpty
	{
		get { return timers.Count + warps.Count + chests.Count + triggers.Count + rooms.Count == 0; }
	}

	public void AddTimer(Profile.Timer timer)
	{
		timers.Add(timer);
	}

	public void AddWarp(int warpID)
	{
		warps.Add(warpID);
	}

	public void AddChest(RoomVariable<bool> chest)
	{
		chests.Add(chest);
	}

	public void AddTrigger(RoomVariable<int> trigger)
	{
		triggers.Add(trigger);
	}

	public void AddRooms(RoomVariable<bool> room)
	{
		rooms.Add(room);
	}

	/// <summary>
	/// Adds everything held to the profile's lists and empties the buffer.
	/// </summary>
	public void Append(Profile profile)
	{
		profile.Timers.AddRange(timers);
		profile.ActiveWarps.AddRange(warps);
		profile.Chests.AddRange(chests);
		profile.TriggersUnlocked.AddRange(triggers);
		profile.RoomsEntered.AddRange(rooms);
		timers.Clear();
		warps.Clear();
		chests.Clear();
		triggers.Clear();
		rooms.Clear();
	}
}
