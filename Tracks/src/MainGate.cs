using Core;
using World;
using World.Interfaces;

/// <summary>
/// The main gate: a gate whose trigger group is the group of its room with the gate's ID.
/// </summary>
public class MainGate : Gate, IMainGate
{
	public override ObjectType Type { get { return ObjectType.MainGate; } }
	public int ID { get; set; }

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		TriggerGroup = owningRoom.RoomID.Data.TriggerGroups.Find(group => group.GroupID == ID);
		base.CreateVisuals(tilePosition, owningRoom);
	}
}
