// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A named object in the scene holding a Transform and other components.</summary>
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool keep;
		private Transform t;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			t = new Transform();
			t.go = this;
			components.Add(t);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		/// <summary>
		/// Any int is stored here, whereas Unity accepts only layers 0 to 31 and reports an error
		/// for any other value.
		/// </summary>
		public int layer { get; set; }

		internal bool ActiveInHierarchy
		{
			get { return activeSelf && ((object)t.parentT == null || t.parentT.go.ActiveInHierarchy); }
		}

		/// <summary>The object's own active flag (the Unity 3 form); it is live only while its parents are active too.</summary>
		public bool active
		{
			get { return activeSelf; }
			set { if (activeSelf != value) ChangeActive(() => activeSelf = value); }
		}

		public void SetActiveRecursively(bool state)
		{
			ChangeActive(() => { foreach (var g in Tree()) g.activeSelf = state; });
		}

		/// <summary>Runs change on this tree and sends Awake/OnEnable/OnDisable to whatever changed state.</summary>
		internal void ChangeActive(Action change)
		{
			var tree = Tree();
			var before = tree.ConvertAll(g => g.ActiveInHierarchy);
			change();
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].ActiveInHierarchy;
				if (now && !before[i]) Engine.Activated(tree[i]);
				else if (!now && before[i]) Engine.Deactivated(tree[i]);
			}
		}

		/// <summary>This object and its descendants, depth first.</summary>
		internal List<GameObject> Tree()
		{
			var list = new List<GameObject>();
			Collect(t, list);
			return list;
		}
		private static void Collect(Transform tr, List<GameObject> list)
		{
			list.Add(tr.go);
			foreach (var c in tr.children.ToArray()) Collect(c, list);
		}

		public static GameObject Find(string name) { return Engine.FindGameObject(name); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (c is Behaviour b && ActiveInHierarchy) Engine.Enable(b);
			return c;
		}

		internal Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && Alive(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component
		{
			var list = new List<T>();
			foreach (var c in components) if (c is T x && Alive(c)) list.Add(x);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			var all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var list = new List<T>();
			foreach (var g in Tree())
				if (includeInactive || g.ActiveInHierarchy) list.AddRange(g.GetComponents<T>());
			return list.ToArray();
		}
	}

	/// <summary>A part attached to a GameObject.</summary>
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	/// <summary>A component that can be enabled; OnEnable/OnDisable follow the flag on an active object.</summary>
	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		internal bool awoken;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && go.ActiveInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	/// <summary>Base of the game's scripts; its messages are found by reflection.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}
}
