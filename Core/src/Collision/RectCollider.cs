/*
 * Axis-aligned rectangular hitbox component that keeps itself filed in the CollisionManager's grid
 * of cells while registered. Register works out which span of cells the hitbox covers, caches its
 * top-left and bottom-right cell, and adds the collider under that span. The Position setter and
 * FixedUpdate both recompute the span; when it differs, they remove the collider under the cached
 * span and re-add it under the new one. The inspector group lists are folded into two bit masks in
 * Awake and again whenever tags change. Collision and Beamed raise the events for any subscribers.
 */
using Core.ConstantTypes.Enemies;
using System.Linq;
using UnityEngine;

namespace Core.Collision {
    [AddComponentMenu("Core/Rect Collider")]
    [RequireComponent(typeof(Position2D))]
    public class RectCollider : MonoBehaviour {

        public object Tag { get; set; }

        /// <summary>
        /// Bit mask of the categories this collider belongs to; CollidesWithTags is the mask of
        /// categories it hits. ConvertCollisionTags rebuilds both from the serialized group arrays,
        /// so values assigned directly are overwritten on the next Awake or ChangeTags.
        /// </summary>
        public CollisionTags CollisionTags { get; set; }
        public CollisionTags CollidesWithTags { get; set; }

        /// <summary>
        /// Assigned in Awake. Position and every corner property read through it, so it must be set
        /// before any of them are used.
        /// </summary>
        private Position2D position2D;
        /// <summary>
        /// Entries whose enum value is below 32 each map to one bit; higher entries map to fixed
        /// combinations (see GetCollisionTag).
        /// </summary>
        [SerializeField]
        private CollisionGroups[] _collisionGroupTags;
        [SerializeField]
        private CollisionGroups[] _collidesWithGroupTags;

        /// <summary>
        /// The hitbox extends from Position by Width in x and Height in y; the Bottom corner
        /// properties add Height, so in this space larger y is lower.
        /// </summary>
        [SerializeField]
        private float _width = 1;
        [SerializeField]
        private float _height = 1;

        //Cached cell indices
        private Point topLeftCell, bottomRightCell;

        /// <summary>
        /// Both events are raised only through Collision and Beamed; with no subscriber, those
        /// calls do nothing.
        /// </summary>
        public event CollisionCallback CollisionCallback;
        public event BeamedCallback BeamedCallback;

        public bool HasCollisionEvent {
            get { return CollisionCallback != null; }
        }

        /// <summary>
        /// True between Register and Unregister. It stops double adds and double removes, and it
        /// gates re-bucketing on moves.
        /// </summary>
        public bool IsRegistered { get; private set; }

        /// <summary>
        /// Setting the position re-buckets at once instead of waiting for FixedUpdate, so collision
        /// checks in the same frame see the new cells.
        /// </summary>
        public Vector2 Position {
            get { return position2D.Position; }
            set {
                position2D.Position = value;
                // An unregistered collider only moves here; Register later files it by the
                // position it has at that time. Moves that stay inside the same cell span skip
                // both the remove and the add.
                if (IsRegistered) {
                    Point newTopLeft, newBottomRight;
                    //Get new indices of this collider
                    CollisionManager.GetListIndices(GetHitBox(), out newTopLeft, out newBottomRight);

                    //Update collider if it has crossed cell borders
                    if (newTopLeft != topLeftCell || newBottomRight != bottomRightCell) {
                        //Remove old collider
                        CollisionManager.RemoveRectCollider(this, topLeftCell, bottomRightCell);
                        //Add new collider
                        CollisionManager.AddRectCollider(this, topLeftCell = newTopLeft, bottomRightCell = newBottomRight);
                    }
                }
            }
        }

        /// <summary>
        /// Derived points in collider space. For example, with Position (2, 3), Width 1 and Height
        /// 2, Center is (2.5, 4) and BottomRight is (3, 5).
        /// </summary>
        public Vector2 Center {
            get { return Position + new Vector2(Width / 2, Height / 2); }
        }
        public Vector2 CenterTop {
            get { return Position + new Vector2(Width / 2, 0); }
        }
        public Vector2 CenterBottom {
            get { return Position + new Vector2(Width / 2, Height); }
        }
        public Vector2 CenterLeft {
            get { return Position + new Vector2(0, Height / 2); }
        }
        public Vector2 CenterRight {
            get { return Position + new Vector2(Width, Height / 2); }
        }
        public Vector2 BottomRight {
            get { return Position + new Vector2(Width, Height); }
        }
        public Vector2 BottomLeft {
            get { return Position + new Vector2(0, Height); }
        }
        public Vector2 TopLeft {
            get { return Position;  }
        }
        public Vector2 TopRight {
            get { return Position + new Vector2(Width, 0); }
        }

        public float Width {
            get { return _width; }
            set { _width = value; }
        }

        public float Height {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// These are built from transform.position rather than Position2D, and use -Height, so the
        /// bottom edge lies below the top in Unity's upward y.
        /// </summary>
        public Vector3 UnityCenter {
            get { return transform.position + new Vector3(Width / 2, -Height / 2, 0); }
        }
        public Vector2 UnityTopLeft {
            get { return (Vector2)transform.position + new Vector2(0, 0); }
        }
        public Vector2 UnityTopRight {
            get { return (Vector2)transform.position + new Vector2(Width, 0); }
        }
        public Vector2 UnityBottomLeft {
            get { return (Vector2)transform.position + new Vector2(0, -Height); }
        }
        public Vector2 UnityBottomRight {
            get { return (Vector2)transform.position + new Vector2(Width, -Height); }
        }

        /// <summary>
        /// ToArray gives this collider its own copies, so later edits to either collider's arrays
        /// stay separate. ToArray throws if the other collider's arrays are null. Only the masks
        /// change here; the cell span is left as it is.
        /// </summary>
        public void ChangeTags(RectCollider copyFromCollider) {
            _collisionGroupTags = copyFromCollider._collisionGroupTags.ToArray();
            _collidesWithGroupTags = copyFromCollider._collidesWithGroupTags.ToArray();
            ConvertCollisionTags();
        }
        /// <summary>
        /// Stores the given arrays by reference, so the caller's later edits affect the next
        /// rebuild. Null is accepted and yields an empty mask.
        /// </summary>
        public void ChangeTags(CollisionGroups[] collisionTags, CollisionGroups[] collidesWithTags) {
            _collisionGroupTags = collisionTags;
            _collidesWithGroupTags = collidesWithTags;
            ConvertCollisionTags();
        }

        /// <summary>
        /// RequireComponent guarantees Position2D is present. The masks are built once here from
        /// the inspector lists.
        /// </summary>
        void Awake() {
            position2D = gameObject.GetComponent<Position2D>();
            ConvertCollisionTags();
        }

        /// <summary>
        /// Resets both masks, then ORs in the bits of each group. Duplicates and overlapping
        /// combinations collapse, and a null array adds nothing.
        /// </summary>
        private void ConvertCollisionTags() {
            CollisionTags = CollidesWithTags = 0;
            if (_collisionGroupTags != null) {
                foreach (CollisionGroups tag in _collisionGroupTags) {
                    CollisionTags |= GetCollisionTag(tag);
                }
            }
            if (_collidesWithGroupTags != null) {
                foreach (CollisionGroups tag in _collidesWithGroupTags) {
                    CollidesWithTags |= GetCollisionTag(tag);
                }
            }
        }

        /// <summary>
        /// Values 0 to 31 map straight to one bit; for example, group 5 gives 1 &lt;&lt; 5 = 32.
        /// Values of 32 and above cannot be shifted into an int mask, so they must be one of the
        /// named combination groups; otherwise EnumException is thrown.
        /// </summary>
        private CollisionTags GetCollisionTag(CollisionGroups group) {
            int groupNr = (int)group;
            if (groupNr < 32) {
                return (CollisionTags) (1 << groupNr);
            } else {
                switch (group) { //Return a valid combinations of the collision tags for the enum tag.
                    case CollisionGroups.zCharacters:
                        return CollisionTags.Player | CollisionTags.Enemy;
                    case CollisionGroups.zSolidObjects:
                        return CollisionTags.Wall | CollisionTags.PushBlock | CollisionTags.IceBlock | CollisionTags.LockedDoor | CollisionTags.Crystal | CollisionTags.Torch | CollisionTags.Solid | CollisionTags.TeleportTarget | CollisionTags.Bomb | CollisionTags.BombWall | CollisionTags.Reserver;
                    case CollisionGroups.zSolidForEnemyAndBlocks:
                        return CollisionTags.Door | CollisionTags.Stair | CollisionTags.FireBasin | CollisionTags.Sand | CollisionTags.EnemyOnlyReserver;
                        //You can add more valid combinations here.
                    default:
                        throw new EnumException(group);
                }
            }
        }

        /// <summary>
        /// A second call while registered does nothing. The cell span is cached so that Unregister
        /// and later moves remove the collider under exactly the cells used here.
        /// </summary>
        public void Register() {
            if (!IsRegistered) {
                IsRegistered = true;
                Rectangle hitbox = GetHitBox();
                //Get indices of this collider
                CollisionManager.GetListIndices(hitbox, out topLeftCell, out bottomRightCell);
                //Add collider
                CollisionManager.AddRectCollider(this, topLeftCell, bottomRightCell);
            }
        }
        /// <summary>
        /// Removes using the cached span, so the span must still match the cells it was added
        /// under.
        /// </summary>
        public void Unregister() {
            // Calls made while unregistered are ignored, so repeated Unregister has no effect.
            if (IsRegistered) {
                IsRegistered = false;
                //Just remove the collider
                CollisionManager.RemoveRectCollider(this, topLeftCell, bottomRightCell);
            }
        }

        /// <summary>
        /// Catches moves made to Position2D directly, outside the Position setter, and re-buckets
        /// when the cell span changed.
        /// </summary>
        public void FixedUpdate() {
            // Same re-bucketing as the Position setter. It runs on every physics step, so each
            // step costs one span computation even when nothing moved.
            if (IsRegistered) {
                Point newTopLeft, newBottomRight;
                //Get new indices of this collider
                CollisionManager.GetListIndices(GetHitBox(), out newTopLeft, out newBottomRight);

                //Update collider if it has crossed cell borders
                if (newTopLeft != topLeftCell || newBottomRight != bottomRightCell) {
                    //Remove old collider
                    CollisionManager.RemoveRectCollider(this, topLeftCell, bottomRightCell);
                    //Add new collider
                    CollisionManager.AddRectCollider(this, topLeftCell = newTopLeft, bottomRightCell = newBottomRight);
                }
            }
        }

        void OnDrawGizmosSelected() {
            // Red at half alpha while registered, black at half alpha otherwise.
            Gizmos.color = new Color(IsRegistered ? 1 : 0, 0, 0, 0.5f);

            // TopRight minus BottomLeft is (Width, Height) with z 0, so the cube covers the box
            // with no depth.
            var size = (Vector3)(UnityTopRight - UnityBottomLeft);
            Gizmos.DrawCube(UnityCenter, size);
        }

        /// <summary>
        /// Passes this collider first and the other collider second to the handlers.
        /// </summary>
        internal void Collision(RectCollider other) {
            if (CollisionCallback != null) {
                CollisionCallback(this, other);
            }
        }
        internal void Beamed(Vector2 vector) {
            if (BeamedCallback != null) {
                BeamedCallback(vector);
            }
        }
        public Rectangle GetHitBox() {
            return new Rectangle(Position.x, Position.y, _width, _height);
        }
        /// <summary>
        /// Builds a hitbox at a trial position, so a move can be tested without changing Position
        /// or the grid.
        /// </summary>
        public Rectangle GetHitBox(Vector2 position) {
            return new Rectangle(position.x, position.y, _width, _height);
        }
    }
}
