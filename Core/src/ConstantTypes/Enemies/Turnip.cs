using UnityEngine;
using Core.Collision;

namespace Core.ConstantTypes.Enemies
{
    /// <summary>
    /// An Enemy subtype that adds no members beyond its base.
    /// </summary>
    public class Turnip : Enemy
    {
    }
}
