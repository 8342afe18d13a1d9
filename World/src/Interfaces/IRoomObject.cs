using Core;
using UnityEngine;

namespace World.Interfaces
{
	/// <summary>
	/// The component of a prefab placed in a room from the level file.
	/// </summary>
	public interface IRoomObject : IRoomObjectTransitions
	{
		Transform Transform { get; }

		void CreateVisuals(Point tilePosition, IRoom owningRoom);
		void DestroyVisuals(IRoom owningRoom);
	}
}
