/*
 * An Enemy subtype with inspector-set minimum and maximum walk times, defaulting to 2 and 5,
 * exposed read-only.
 */
using UnityEngine;
using Core.Collision;

namespace Core.ConstantTypes.Enemies
{
    public class PetalSlug : Enemy
    {
        [SerializeField] float _minWalkTime = 2;
        [SerializeField] float _maxWalkTime = 5;

        public float MinWalkTime { get { return _minWalkTime; } }
        public float MaxWalkTime { get { return _maxWalkTime; } }
    }
}
