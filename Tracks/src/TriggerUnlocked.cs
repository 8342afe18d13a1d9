/*
 * Holds a room-scoped integer variable as an unlocked trigger, copying its zone, floor and room
 * coordinates and storing its value as the group id.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using World.Interfaces;

public class TriggerUnlocked : ITriggerUnlocked
{
	public TriggerUnlocked(RoomVariable<int> roomVariable)
	{
		ZoneID = roomVariable.ZoneID;
		FloorIndex = roomVariable.FloorIndex;
		RoomX = roomVariable.RoomX;
		RoomY = roomVariable.RoomY;
		GroupID = roomVariable.Value;
	}

	public string ZoneID { get; private set; }
	public int FloorIndex { get; private set; }
	public int RoomX { get; private set; }
	public int RoomY { get; private set; }
	public int GroupID { get; private set; }
}
