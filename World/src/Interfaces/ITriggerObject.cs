using UnityEngine;

namespace World.Interfaces
{
	/// <summary>
	/// The component of a trigger (a pad, torch, fire basin or crystal).
	/// </summary>
	public interface ITriggerObject : IRoomObject
	{
		ITrigger Trigger { get; set; }
		Vector3 SparklePosition { get; }
	}
}
