/*
 * Delegate shapes for collider-pair callbacks and for beam callbacks that carry a vector.
 */
using Core.Collision;
using UnityEngine;

namespace Core
{
    public delegate void CollisionCallback(RectCollider self, RectCollider other);
    public delegate void BeamedCallback(Vector2 vector);
}
