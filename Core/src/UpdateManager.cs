using System.Collections.Generic;
using Core.Utility;
using UnityEngine;

namespace Core {
	/// <summary>
	/// Drives every IUpdatable once a frame. One instance sits in the scene and ticks from its
	/// LateUpdate, so the input manager's Update has buffered this frame's input before Tick sends it
	/// on. The lists are static, so objects may Add in their Awake before this one has woken.
	/// </summary>
	public class UpdateManager : MonoBehaviour {
		/// <summary>
		/// Pairs an updatable with its layer. The comparers read its orders.
		/// </summary>
		internal class Entry {
			public IUpdatable Item;
			public UpdateLayer Layer;

			public Entry(IUpdatable item, UpdateLayer layer) {
				this.Item = item;
				this.Layer = layer;
			}

			public int UpdateOrder {
				get { return Item.UpdateOrder; }
			}
			public int StartOrder {
				get { return Item.StartOrder; }
			}
		}

		static List<Entry> entries = new List<Entry>();

		/// <summary>
		/// Adds and removes are queued, so an entry may add or remove entries (itself too) from its
		/// Initialize, Tick or LateTick.
		/// </summary>
		static List<Entry> bufferedAdd = new List<Entry>();
		static List<Entry> bufferedRemove = new List<Entry>();

		static bool[] pausedLayers = new bool[(int)UpdateLayer._NumLayers];

		/// <summary>
		/// The input manager. Only its Tick is called: its other IUpdatable members throw.
		/// </summary>
		public static IUpdatable Input { get; set; }

		/// <summary>
		/// The collision manager. Only its Tick is called: its other IUpdatable members throw.
		/// </summary>
		public static IUpdatable Collision { get; set; }

		public static bool GetPause(UpdateLayer layer) { return pausedLayers[(int)layer]; }

		public static void SetPause(UpdateLayer layer, bool val) { pausedLayers[(int)layer] = val; }

		/// <summary>
		/// Pauses every layer, then unpauses the given one.
		/// </summary>
		public static void PauseAllExcept(UpdateLayer layer) {
			for (int i = 0; i < (int)UpdateLayer._NumLayers; ++i)
				pausedLayers[i] = true;
			pausedLayers[(int)layer] = false;
		}

		public static void Add(IUpdatable updatable) {
			Add(updatable, UpdateLayer.World);
		}

		/// <summary>
		/// The entry gets Initialize, in StartOrder with the others added since, before its first
		/// Tick.
		/// </summary>
		public static void Add(IUpdatable updatable, UpdateLayer layer) {
			bufferedAdd.Add(new Entry(updatable, layer));
		}

		public static void Remove(IUpdatable updatable) {
			Remove(updatable, UpdateLayer.World);
		}

		/// <summary>
		/// Removes the entry added with the same updatable and layer and calls its Cleanup, both when
		/// the queue is next applied.
		/// </summary>
		public static void Remove(IUpdatable updatable, UpdateLayer layer) {
			bufferedRemove.Add(new Entry(updatable, layer));
		}

		private void Awake() {
			Components.ShowErrorOnMultipleInstances(this);
		}

		/// <summary>
		/// The entries added in Awake get Initialize before any Update of the scene reads what they
		/// set up (Services fills its statics there).
		/// </summary>
		private void Start() {
			ExecuteActions();
		}

		/// <summary>
		/// Input first, then the entries of unpaused layers in UpdateOrder, then collisions, so that
		/// LateTick sees this frame's collisions.
		/// </summary>
		private void LateUpdate() {
			ExecuteActions();

			if (Input != null) {
				Input.Tick();
			}
			foreach (Entry e in entries) {
				if (!GetPause(e.Layer)) e.Item.Tick();
			}
			if (Collision != null) {
				Collision.Tick();
			}
			foreach (Entry e in entries) {
				if (!GetPause(e.Layer)) e.Item.LateTick();
			}

			ExecuteActions();
		}

		/// <summary>
		/// The entries belong to the scene, so they go with it; the next scene starts unpaused.
		/// </summary>
		private void OnDestroy() {
			entries.Clear();
			bufferedAdd.Clear();
			bufferedRemove.Clear();
			pausedLayers = new bool[(int)UpdateLayer._NumLayers];
		}

		/// <summary>
		/// Adds run before removes, so an entry that removes itself in Initialize is removed as well.
		/// </summary>
		private static void ExecuteActions() {
			if (bufferedAdd.Count > 0) {
				List<Entry> added = bufferedAdd;
				bufferedAdd = new List<Entry>();
				added.Sort(StartOrderComparer.Default);
				foreach (Entry e in added) {
					e.Item.Initialize();
				}
				entries.AddRange(added);
				entries.Sort(UpdateOrderComparer.Default);
			}

			if (bufferedRemove.Count > 0) {
				List<Entry> removed = bufferedRemove;
				bufferedRemove = new List<Entry>();
				foreach (Entry r in removed) {
					int i = entries.FindIndex(e => e.Item == r.Item && e.Layer == r.Layer);
					if (i >= 0) {
						entries.RemoveAt(i);
						r.Item.Cleanup();
					}
				}
			}
		}
	}
}
