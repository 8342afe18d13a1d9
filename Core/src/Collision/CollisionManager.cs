/*
 * Keeps RectColliders in a fixed 26 by 20 grid of list cells, each boxSize world units square, and
 * answers collision queries against it. Colliders are added to every cell their hitbox spans. Tick
 * pairs up colliders that share a cell, queues a CollisionEvent for each side that wants to hear
 * about the other, and resolves the de-duplicated queue. CanColliderBeHere probes a hitbox at a
 * chosen position through the same cells and can fire events at once, while Beam walks every cell
 * to find the nearest collider edge that a segment crosses. All static entry points use the
 * instance set in Awake and need the grid that Start builds.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using UnityEngine;
using Camera = UnityEngine.Camera;
using Debug = UnityEngine.Debug;

namespace Core.Collision {
	public class CollisionManager : MonoBehaviour, IUpdatable {
		/// <summary>
		/// Edge length of one grid cell in world units; GetListIndices divides hitbox coordinates
		/// by it, so x = 13 falls in column 2.
		/// </summary>
		private const int boxSize = 6;

		/// <summary>
		/// Set only by the first Awake; every static method reaches the grid and the event queue
		/// through it.
		/// </summary>
		static CollisionManager instance; // Singleton object

		/// <summary>
		/// Cells indexed [column, row]. A collider spanning several cells appears in each of their
		/// lists, and destroyed colliders are pruned lazily whenever a scan finds them null.
		/// </summary>
		List<RectCollider>[,] colliderList;
		/// <summary>
		/// Pending events shared by Tick and CanColliderBeHere; each of them fills it, resolves it
		/// and clears it before returning.
		/// </summary>
		List<CollisionEvent> collisionEvents;
		/// <summary>
		/// Wraps back to zero once it passes 200, so it stays within 0..200.
		/// </summary>
		int tickCounter = 0;

		#region IUpdatable Members
		public int UpdateOrder {
			get {
				throw new System.InvalidOperationException ();
			}
		}

		public int StartOrder {
			get {
				throw new System.InvalidOperationException ();
			}
		}
		#endregion

		public static bool Instantiated {
			get { return instance != null; }
		}

		public void Initialize() {
			throw new System.InvalidOperationException();
		}

		public void Cleanup() {
			throw new System.InvalidOperationException();
		}

		/// <summary>
		/// The first instance becomes the singleton; any later one is never stored in instance.
		/// </summary>
		private void Awake() {
			if (instance == null) {
				instance = this;
			}

			Components.ShowErrorOnMultipleInstances(this);
		}

		private void Start() {
			UpdateManager.Collision = this;

			// Rounding 25.5 and 19.5 up gives a 26 by 20 grid, so cell indices run 0..25 and
			// 0..19; at boxSize 6 that spans world x below 156 and y below 120. The grid exists
			// only from Start onward, so an AddRectCollider call made earlier finds colliderList
			// null.
			colliderList = new List<RectCollider>[Mathf.CeilToInt(25.5f), Mathf.CeilToInt(19.5f)];
			for (int i = 0; i < colliderList.GetLength(0); i++) {
				for (int j = 0; j < colliderList.GetLength(1); j++) {
					colliderList[i, j] = new List<RectCollider>();
				}
			}
			collisionEvents = new List<CollisionEvent>();
		}

		/// <summary>
		/// Casts the segment from position to position + vector. It returns the distance to the
		/// nearest edge crossing on an enabled collider whose CollisionTags overlap collidesWith,
		/// or the length of vector when nothing is crossed. The nearest hit collider, if there is
		/// one, gets Beamed(vector).
		/// </summary>
		public float Beam(Vector2 position, Vector2 vector, CollisionTags collidesWith) {
			// Starts at the full length squared, so only crossings inside the segment can lower
			// it.
			float sqrShortestDistance = vector.sqrMagnitude;

			RectCollider finalCollider = null;
			// Records an edge only when its crossing is strictly closer than the best so far, so a
			// collider met again in another cell, or an equally near second collider, does not
			// replace the first one.
			__checkFunc check = delegate(RectCollider col, Vector2 pos, Vector2 vec) {
				Vector2 intersectPos;
				if (LineSegmentCollision(position, vector, pos, vec, out intersectPos)) {
					float sqrLength = (intersectPos - position).sqrMagnitude;

					if (sqrLength < sqrShortestDistance) {
						sqrShortestDistance = sqrLength;
						finalCollider = col;
						return true;
					}
				}

				return false;
			};

			for (int i = 0; i < instance.colliderList.GetLength(0); i++) {
				for (int j = 0; j < instance.colliderList.GetLength(1); j++) {
					List<RectCollider> rectColliders = instance.colliderList[i, j];

					for (int k = 0; k < rectColliders.Count; k++) {
						RectCollider rectCollider = rectColliders[k];

						if (rectCollider == null) {
							rectColliders.RemoveAt(k--);
							continue;
						} else if (!rectCollider.enabled || ((collidesWith & rectCollider.CollisionTags) == 0)) {
							continue;
						}

						// Coarse filter: edges are tested only for colliders whose center lies
						// within the segment's length of the start.
						float sqrDist = ((Vector2)rectCollider.UnityCenter - position).sqrMagnitude;
						if (sqrDist < vector.sqrMagnitude) {
							// Each of the four edges is given as a corner plus the vector to the
							// next corner, in the order top-left, top-right, bottom-right,
							// bottom-left.
							check(rectCollider, rectCollider.UnityTopLeft, rectCollider.UnityTopRight - rectCollider.UnityTopLeft);
							check(rectCollider, rectCollider.UnityTopRight, rectCollider.UnityBottomRight - rectCollider.UnityTopRight);
							check(rectCollider, rectCollider.UnityBottomRight, rectCollider.UnityBottomLeft - rectCollider.UnityBottomRight);
							check(rectCollider, rectCollider.UnityBottomLeft, rectCollider.UnityTopLeft - rectCollider.UnityBottomLeft);
						}
					}
				}
			}

			if (finalCollider != null) {
				finalCollider.Beamed(vector);
			}

			// Example: a beam of length 10 whose nearest crossing is 4 units out leaves 16 here
			// and returns 4.
			return Mathf.Sqrt(sqrShortestDistance);
		}

		private delegate bool __checkFunc(RectCollider col, Vector2 pos, Vector2 vec);

		// cross product magnitude
		private float cross(Vector2 v1, Vector2 v2) {
			// For (1,0) and (0,1) this is 1, in the reverse order -1, and it is 0 when the two
			// vectors are parallel.
			return (v1.x * v2.y) - (v2.x * v1.y);
		}

		/// <summary>
		/// Intersects segment l1p..l1p+l1v with segment l2p..l2p+l2v. u is the fraction along the
		/// first segment and t the fraction along the second, and both must lie in [0,1]. Example:
		/// l1 from (0,0) by (10,0) and l2 from (5,-1) by (0,2) give d = 20, u = 10/20 and t =
		/// 10/20, so the intersection point is (5,0).
		/// </summary>
		public bool LineSegmentCollision(Vector2 l1p, Vector2 l1v, Vector2 l2p, Vector2 l2v, out Vector2 intersectionPoint) {
			float d = cross(l1v, l2v);
			// test for parallel
			if (d <= float.Epsilon && d >= -float.Epsilon) {
				intersectionPoint = Vector2.zero;
				// Parallel or collinear segments report no intersection, even when they overlap.
				return false;
			}

			float u = cross(l2p - l1p, l2v) / d;
			float t = cross(l2p - l1p, l1v) / d;

			if (0 <= t && t <= 1 && 0 <= u && u <= 1) {
				intersectionPoint = l1p + (l1v * u);
				return true;
			}

			intersectionPoint = Vector2.zero;
			return false;
		}

		/// <summary>
		/// Only colliders that share a cell are compared. Events are queued during the scan and
		/// resolved only after every cell has been walked, so no Collision callback runs while the
		/// lists are being iterated.
		/// </summary>
		public void Tick() {
			for (int i = 0; i < instance.colliderList.GetLength(0); i++) {
				for (int j = 0; j < instance.colliderList.GetLength(1); j++) {
					List<RectCollider> rectColliders = instance.colliderList[i, j];

					for (int k = 0; k < rectColliders.Count; k++) {
						RectCollider rectCollider = rectColliders[k];

						if (rectCollider == null) {
							// Remove unused Collider.
							rectColliders.RemoveAt(k--);
							continue;
						} else if (!rectCollider.enabled) {
							continue;
						}

						// Starting at k+1 visits each pair in a cell once. Removing a null entry
						// at l only shifts later entries, so index k stays valid.
						for (int l = k+1; l < rectColliders.Count; l++) {
							RectCollider otherRectCollider = rectColliders[l];

							if (otherRectCollider == null) {
								// Remove unused Collider.
								rectColliders.RemoveAt(l--);
								continue;
							} else if (!otherRectCollider.enabled) {
								continue;
							}

							// Each direction is decided on its own: A hears about B only if A has
							// a collision event and A's CollidesWithTags overlap B's
							// CollisionTags, so one overlap can yield zero, one or two events.
							bool oneWithRectTwo = rectCollider.HasCollisionEvent
							                      && ((rectCollider.CollidesWithTags & otherRectCollider.CollisionTags) != 0);
							bool twoWithRectOne = otherRectCollider.HasCollisionEvent
							                      && ((otherRectCollider.CollidesWithTags & rectCollider.CollisionTags) != 0);

							// A pair that shares several cells is detected in each of those cells,
							// so the same event can be added more than once; each is resolved once.
							if ((oneWithRectTwo || twoWithRectOne)
							    && rectCollider.GetHitBox().Intersects(otherRectCollider.GetHitBox())) {
								if (oneWithRectTwo) {
									instance.collisionEvents.Add(new CollisionEvent(rectCollider, otherRectCollider));
								}
								if (twoWithRectOne) {
									instance.collisionEvents.Add(new CollisionEvent(otherRectCollider, rectCollider));
								}
							}
						}
					}
				}
			}

			// Equality matches ordered pairs by reference, so (A,B) and (B,A) are both resolved.
			foreach (CollisionEvent ce in instance.collisionEvents.Distinct()) {
				ce.Resolve();
			}
			// Clearing here keeps events from carrying into the next tick or into
			// CanColliderBeHere, which shares this list.
			instance.collisionEvents.Clear();

			if (++tickCounter > 200) {
				tickCounter = 0;
			}
		}

		/// <summary>
		/// Counts each distinct collider once across all cells; the List.Contains check makes this
		/// quadratic in the number of entries.
		/// </summary>
		private int CountUniqueColliders() {
			List<RectCollider> checkedColliders = new List<RectCollider>();
			int count = 0;
			for (int i = 0; i < instance.colliderList.GetLength(0); i++) {
				for (int j = 0; j < instance.colliderList.GetLength(1); j++) {
					foreach (RectCollider rectCollider in instance.colliderList[i, j]) {
						if (!checkedColliders.Contains(rectCollider)) {
							count++;
							checkedColliders.Add(rectCollider);
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Counts every cell entry, so a collider spanning four cells counts four times.
		/// </summary>
		private int CountColliderInstances() {
			int count = 0;
			for (int i = 0; i < instance.colliderList.GetLength(0); i++) {
				for (int j = 0; j < instance.colliderList.GetLength(1); j++) {
					foreach (RectCollider rectCollider in instance.colliderList[i, j]) {
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Tests the collider's current hitbox, firing no events and collecting no list.
		/// </summary>
		public static bool CanColliderBeHere(RectCollider self) {
			return CanColliderBeHere(self, null, false, null);
		}

		public static bool CanColliderBeHere(RectCollider self, Point tile) {
			return CanColliderBeHere(self, tile.ToWorldPosition());
		}

		public static bool CanColliderBeHere(RectCollider self, Vector2 position) {
			return CanColliderBeHere(self, position, false, null);
		}

		public static bool CanColliderBeHere(RectCollider self, Vector2 position, bool callEvents) {
			return CanColliderBeHere(self, position, callEvents, null);
		}

		public static bool CanColliderBeHere(RectCollider self, Vector2 position,
			List<RectCollider> collidedWithColliders) {
			return CanColliderBeHere(self, position, false, collidedWithColliders);
		}

		/// <summary>
		/// Returns false when self's hitbox intersects an enabled collider in the covered cells
		/// that self's CollidesWithTags select, excluding self and anything with self's Tag. The
		/// hitbox is taken at position, or at self's current place when position is null. With
		/// neither events nor a list, the scan stops at the first hit. Otherwise it finishes every
		/// covered cell, so a collider spanning several of them can be listed and queued more than
		/// once.
		/// </summary>
		public static bool CanColliderBeHere(RectCollider self, Vector2? position, bool callEvents,
			List<RectCollider> collidedWithColliders) {
			bool fillList = collidedWithColliders != null;
			Rectangle rect = position == null ? self.GetHitBox() : self.GetHitBox(position.Value);
			bool result = true;

			Point topLeft;
			Point bottomRight;
			GetListIndices(rect, out topLeft, out bottomRight);

			for (int i = topLeft.X; i <= bottomRight.X; i++) {
				for (int j = topLeft.Y; j <= bottomRight.Y; j++) {
					List<RectCollider> rectColliders = instance.colliderList[i, j];
					for (int k = 0; k < rectColliders.Count; k++) {
						RectCollider rectCollider = rectColliders[k];

						if (rectCollider == null) {
							// Remove unused Collider.
							rectColliders.RemoveAt(k--);
							continue;
						} else if (!rectCollider.enabled || self == rectCollider || self.Tag == rectCollider.Tag
						           || ((self.CollidesWithTags & rectCollider.CollisionTags) == 0)) {
							continue;
						}

						if (rect.Intersects(rectCollider.GetHitBox())) {
							// Nothing needs the full set of hits, so the first one decides the
							// answer.
							if (!callEvents && !fillList) {
								return false;
							}

							if (fillList) {
								collidedWithColliders.Add(rectCollider);
							}

							if (callEvents) {
								// The other collider is told about self only if self is enabled
								// and matches the other's CollidesWithTags. Self is always told,
								// because its own tags were checked above.
								if (self.enabled
								    && ((rectCollider.CollidesWithTags & self.CollisionTags) != 0)) {
									instance.collisionEvents.Add(new CollisionEvent(rectCollider, self));
								}
								instance.collisionEvents.Add(new CollisionEvent(self, rectCollider));
							}

							result = false;
						}
					}
				}
			}

			// Events are resolved immediately instead of waiting for Tick, and the shared queue is
			// then cleared.
			if (callEvents) {
				foreach (CollisionEvent ce in instance.collisionEvents.Distinct()) {
					ce.Resolve();
				}
				instance.collisionEvents.Clear();
			}

			return result;
		}

		/// <summary>
		/// Maps a rectangle to the inclusive range of cells it touches, truncating on the int cast
		/// and the division. Example: Left 7, Top 13, Right 20, Bottom 14 give cells (1,2) to
		/// (3,2). The result must fall inside the 26 by 20 grid, or the callers' indexing throws.
		/// </summary>
		public static void GetListIndices(Rectangle rect, out Point topLeft, out Point bottomRight) {
			topLeft = new Point((int)rect.Left / boxSize, (int)rect.Top / boxSize);

			bottomRight = new Point((int)rect.Right / boxSize, (int)rect.Bottom / boxSize);
		}

		public void LateTick() {
		}

		/// <summary>
		/// Adds the collider to every cell in the inclusive range. Adding it again over overlapping
		/// ranges leaves duplicate entries in the shared cells.
		/// </summary>
		public static void AddRectCollider(RectCollider rectCollider, Point topLeft, Point bottomRight) {
			if (instance != null) {
				for (int i = topLeft.X; i <= bottomRight.X; i++) {
					for (int j = topLeft.Y; j <= bottomRight.Y; j++) {
						instance.colliderList[i, j].Add(rectCollider);
					}
				}
			} else {
				Debug.LogError("No collision manager in scene.");
			}
		}

		/// <summary>
		/// Removes one occurrence from each cell in the range, so it must get the same range that
		/// was used when the collider was added. A cell left out keeps its entry until the collider
		/// is destroyed and pruned as null.
		/// </summary>
		public static void RemoveRectCollider(RectCollider rectCollider, Point topLeft, Point bottomRight) {
			if (instance != null) {
				for (int i = topLeft.X; i <= bottomRight.X; i++) {
					for (int j = topLeft.Y; j <= bottomRight.Y; j++) {
						instance.colliderList[i, j].Remove(rectCollider);
					}
				}
			} else {
				Debug.LogError("No collision manager in scene.");
			}
		}
	}

	/// <summary>
	/// An ordered pair: Resolve notifies only one, passing two as the other collider.
	/// </summary>
	class CollisionEvent {
		RectCollider one;
		RectCollider two;

		public CollisionEvent(RectCollider one, RectCollider two) {
			this.one = one;
			this.two = two;
		}

		public void Resolve() {
			one.Collision(two);
		}

		/// <summary>
		/// Equal only when both fields refer to the same objects in the same order; with
		/// GetHashCode, this lets Distinct drop repeats.
		/// </summary>
		public override bool Equals(object obj) {
			CollisionEvent other = obj as CollisionEvent;
			return other != null && ReferenceEquals(one, other.one) && ReferenceEquals(two, other.two);
		}

		public override int GetHashCode() {
			// Multiplying by 31 makes (A,B) and (B,A) usually hash differently.
			return one.GetHashCode() * 31 + two.GetHashCode();
		}

		public override string ToString() {
			// Requires both colliders to have a parent transform.
			return one.transform.parent.gameObject.name + " vs " + two.transform.parent.gameObject.name;
		}
	}
}
