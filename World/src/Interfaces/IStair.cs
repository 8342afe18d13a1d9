/*
 * A stair's component: itself, its linked stair, direction up or down, and the player positions.
 */
using UnityEngine;

namespace World.Interfaces
{
	public interface IStair : IRoomObject
	{
		ITransportationObject Me { get; set; }
		ITransportationObject LinkedStair { get; set; }
		bool GoingUp { get; set; }
		Vector2 PlayerTransitionPosition { get; }
		Vector2 PlayerPosition { get; }
	}
}
