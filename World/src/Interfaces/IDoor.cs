using Core;
using UnityEngine;

namespace World.Interfaces
{
	/// <summary>
	/// The component of a door, a zone door, a warp or a teleport destination.
	/// </summary>
	public interface IDoor : IRoomObject
	{
		ITransportationObject Me { get; set; }
		ITransportationObject LinkedDoor { get; set; }
		DoorType DoorType { get; set; }
		Direction Direction { get; set; }
		ITriggerGroup TriggerGroup { get; set; }
		string TargetZone { get; set; }
		bool IsSolid { get; set; }
		bool IsAutoSolid { get; set; }
		int WarpID { get; set; }
		Vector2 PlayerTransitionPosition { get; }
		Vector2 PlayerPosition { get; }
	}
}
