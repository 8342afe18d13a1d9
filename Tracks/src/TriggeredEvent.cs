using Core;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// An event that runs its command when its trigger group is solved while its room is entered. Its
/// command is the number of the cutscene it starts.
/// </summary>
public class TriggeredEvent : PrefabListItem, ITriggeredEvent, ITriggeredEventExecutor
{
	public override ObjectType Type { get { return ObjectType.TriggeredEvent; } }
	public Transform Transform { get { return transform; } }
	public ITriggerGroup TriggerGroup { get; set; }
	public string Command { get; set; }

	public void Execute(string command, ITriggerGroup triggerGroup)
	{
		Services.CutsceneManager.Trigger(int.Parse(command));
	}

	private void Solved(ITriggerGroup group)
	{
		Execute(Command, group);
	}

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
	}

	public void DestroyVisuals(IRoom owningRoom) { }

	public void EnterTransitionBegin()
	{
		TriggerGroup.AllTriggersActivated += Solved;
	}

	public void EnterTransitionTick(float f) { }
	public void EnterTransitionEnd() { }

	public void PreExitBegin()
	{
		TriggerGroup.AllTriggersActivated -= Solved;
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }
}
