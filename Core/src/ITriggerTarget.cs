/*
 * Contract for targets that carry a trigger ID and can be unlocked.
 */
using UnityEngine;

namespace Core
{
	public interface ITriggerTarget
	{
	    int TriggerID { get; set; }
	    bool IsUnlocked { get; set; }

	    void Unlock();
	}
}
