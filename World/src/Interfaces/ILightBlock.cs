/*
 * A light block's room object component: colour, integer intensity and radius.
 */
using UnityEngine;

namespace World.Interfaces
{
	public interface ILightBlock : IRoomObject
	{
		Color Color { get; set; }
		int Intensity { get; set; }
		int Radius { get; set; }
	}
}
