using System.Collections.Generic;
using UnityEngine;

namespace World.Interfaces
{
	/// <summary>
	/// The triggers of one room that share a group ID, and what they open.
	/// </summary>
	public interface ITriggerGroup
	{
		int GroupID { get; }
		bool IsAllTriggersOn { get; }
		List<ITriggerObject> TriggerObjects { get; }
		List<GameObject> PortalObjects { get; }

		event AllTriggerEvent AllTriggersActivated;
		event AllTriggerEvent AllTriggersDeactivated;
	}
}
