/*
 * Holds four offsets, one per facing direction, which are set in the inspector and default to
 * zero. FromDirection picks the offset that matches a Direction value.
 */
using System;
using UnityEngine;

namespace Core {
    [Serializable]
    public class AnimationOffset {
        public Vector2 Right {
            get { return _right; }
        }
        public Vector2 Up {
            get { return _up; }
        }
        public Vector2 Down {
            get { return _down; }
        }
        public Vector2 Left {
            get { return _left; }
        }

        [SerializeField]
        private Vector2 _right = Vector2.zero;
        [SerializeField]
        private Vector2 _up = Vector2.zero;
        [SerializeField]
        private Vector2 _left = Vector2.zero;
        [SerializeField]
        private Vector2 _down = Vector2.zero;

        /// <summary>
        /// Only the four named directions map to a stored offset. Any other Direction value returns
        /// Vector2.zero instead of throwing, so callers get no shift.
        /// </summary>
        public Vector2 FromDirection(Direction direction) {
            switch (direction) {
                case Direction.Right:
                    return Right;
                case Direction.Up:
                    return Up;
                case Direction.Left:
                    return Left;
                case Direction.Down:
                    return Down;
                default:
                    return Vector2.zero;
            }
        }
    }
}
