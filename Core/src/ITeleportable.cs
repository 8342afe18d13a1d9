/*
 * Contract for objects that can be moved to a tile given as a Point.
 */
using Core.Collision;
using UnityEngine;

namespace Core
{
    public interface ITeleportable
    {
	    void Teleport(Point tile);
	}
}
