/*
 * Holds six wall-shadow Transform references as a Unity ScriptableObject asset; each private field
 * is serialized so it can be assigned in the editor, and a matching read-only property returns it.
 */
namespace World
{
    using UnityEngine;

    public class WallShadowMap : ScriptableObject
    {
        /// <summary>
        /// Each field starts as null and stays null unless it is set on the asset, so any of the
        /// properties can return null.
        /// </summary>
        [SerializeField]
        private Transform _lShape = null;
        [SerializeField]
        private Transform _horizontalEdge = null;
        [SerializeField]
        private Transform _verticalEdge = null;
        [SerializeField]
        private Transform _box = null;
        [SerializeField]
        private Transform _horizontal = null;
        [SerializeField]
        private Transform _vertical = null;

        public Transform LShape
        {
            get { return _lShape; }
        }

        public Transform HorizontalEdge
        {
            get { return _horizontalEdge; }
        }

        public Transform VerticalEdge
        {
            get { return _verticalEdge; }
        }

        public Transform Box
        {
            get { return _box; }
        }

        public Transform Horizontal
        {
            get { return _horizontal; }
        }

        public Transform Vertical
        {
            get { return _vertical; }
        }
    }
}
