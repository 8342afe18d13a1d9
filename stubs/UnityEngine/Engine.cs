// Stand-in for the Unity engine (UnityEngine): the player loop that Unity runs, driven by the start program
// and tests: scenes, frames, messages, coroutines, destruction, cloning and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Runs the engine headless: registered scene builders, one frame per Frame(), input set by the caller.</summary>
	public static class Engine
	{
		/// <summary>Held states of named switches; a change shows as down/up during the next frame only.</summary>
		internal sealed class Switches<T>
		{
			private readonly Dictionary<T, bool> held = new Dictionary<T, bool>();
			private Dictionary<T, bool> before = new Dictionary<T, bool>();
			private readonly HashSet<T> down = new HashSet<T>(), up = new HashSet<T>();
			public void Set(T key, bool state) { held[key] = state; }
			public bool Held(T key) { return held.TryGetValue(key, out bool h) && h; }
			public bool Down(T key) { return down.Contains(key); }
			public bool Up(T key) { return up.Contains(key); }
			public void Edge()
			{
				down.Clear();
				up.Clear();
				foreach (var kv in held)
				{
					bool was = before.TryGetValue(kv.Key, out bool b) && b;
					if (kv.Value && !was) down.Add(kv.Key);
					if (!kv.Value && was) up.Add(kv.Key);
				}
				before = new Dictionary<T, bool>(held);
			}
			public void Clear() { held.Clear(); before.Clear(); down.Clear(); up.Clear(); }
		}

		/// <summary>A coroutine: a stack of enumerators, the innermost on top.</summary>
		private sealed class Routine
		{
			public MonoBehaviour owner;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public readonly Coroutine handle = new Coroutine();
			public Coroutine wait;
			public int lastStep;
		}

		private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly List<Object> objects = new List<Object>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		private static readonly List<AudioSource> playing = new List<AudioSource>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		private static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		internal static readonly Switches<string> buttons = new Switches<string>();
		internal static readonly Switches<KeyCode> keys = new Switches<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static int frames;
		internal static string pendingLoad;
		private static bool building;

		/// <summary>Folder whose Resources/ subfolder Resources.Load reads.</summary>
		public static string DataPath = "data";
		/// <summary>What Application.persistentDataPath answers.</summary>
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");
		public static string LoadedScene { get; private set; }
		public static bool QuitRequested { get; private set; }

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		/// <summary>Loads a scene now: destroys every root not kept by DontDestroyOnLoad, then runs its builder. As in
		/// Unity's loader, Awake and OnEnable of what the builder makes wait until it returns (fields set first).</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("No scene registered as '" + name + "'.", nameof(name));
			pendingLoad = null;
			foreach (var g in objects.OfType<GameObject>().Where(g => Object.Alive(g) && (object)g.transform.parentT == null && !g.keep).ToList())
				DestroyNow(g);
			LoadedScene = name;
			building = true;
			try { build(); }
			finally { building = false; }
			foreach (var b in objects.OfType<Behaviour>().ToList())
				if (Object.Alive(b) && !b.awoken && b.go != null && b.go.ActiveInHierarchy) Enable(b);
		}

		/// <summary>Forgets every object (they now compare equal to null), scene, input, the time and a pending load.</summary>
		public static void Reset()
		{
			foreach (var o in objects) o.destroyed = true;
			objects.Clear(); behaviours.Clear(); routines.Clear(); destroys.Clear(); playing.Clear(); scenes.Clear();
			buttons.Clear(); keys.Clear(); axes.Clear(); Resources.cache.Clear();
			frames = 0; Time.timeScale = 1f; pendingLoad = null; building = false; LoadedScene = null; QuitRequested = false;
			Random.rng = new System.Random(0);
		}

		public static void SetButton(string name, bool held) { buttons.Set(name, held); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetKey(KeyCode key, bool held) { keys.Set(key, held); }

		/// <summary>Sets a field, private ones too, declared on the object's type or a base, as Unity's loader sets [SerializeField] fields.</summary>
		public static void SetField(object target, string name, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, AllInstance);
				if (f == null) continue;
				if (value is IConvertible && !f.FieldType.IsInstanceOfType(value) && f.FieldType.IsPrimitive)
					value = Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture);
				f.SetValue(target, value);
				return;
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		/// <summary>One frame: Start, FixedUpdate, Update, coroutines, LateUpdate, due destroys, a pending scene load.</summary>
		public static void Frame()
		{
			buttons.Edge();
			keys.Edge();
			var list = behaviours.ToArray();
			foreach (var b in list)
				if (Live(b) && !b.started)
				{
					b.started = true;
					if (Send(b, "Start") is IEnumerator e) StartCoroutine(b, e);
				}
			Each(list, "FixedUpdate");
			Each(list, "Update");
			foreach (var r in routines.ToArray())
			{
				if (!Object.Alive(r.owner) || !r.owner.go.ActiveInHierarchy) { Finish(r); continue; }
				if (r.lastStep == frames + 1 || (r.wait != null && !r.wait.done)) continue;
				if (Step(r)) Finish(r);
			}
			Each(list, "LateUpdate");
			while (true)
			{
				var due = destroys.Where(d => d.Value <= Time.time + 1e-4f).ToList();
				if (due.Count == 0) break;
				destroys.RemoveAll(d => d.Value <= Time.time + 1e-4f);
				foreach (var d in due) DestroyNow(d.Key);
			}
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			foreach (var s in playing.ToArray())
				if (Object.Alive(s) && s.isPlaying) s.timeSamples += 44100 / 60;
				else playing.Remove(s);
			frames++;
			if (pendingLoad != null) LoadScene(pendingLoad);
		}

		private static bool Live(Behaviour b) { return Object.Alive(b) && b.awoken && b.isEnabled && b.go.ActiveInHierarchy; }

		private static void Each(MonoBehaviour[] list, string message)
		{
			foreach (var b in list) if (b.started && Live(b)) Send(b, message);
		}

		internal static void Register(Object o)
		{
			objects.Add(o);
			if (o is MonoBehaviour b) behaviours.Add(b);
		}

		/// <summary>Calls the named message method (private ones too) if the object's type has one.</summary>
		internal static object Send(object target, string message)
		{
			var key = (target.GetType(), message);
			if (!messages.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = key.Item1; t != null && m == null; t = t.BaseType)
					m = t.GetMethod(message, AllInstance, null, Type.EmptyTypes, null);
				messages[key] = m;
			}
			return m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		/// <summary>Awake (the first time) and OnEnable (if enabled) for a behaviour on an active object.</summary>
		internal static void Enable(Behaviour b)
		{
			if (building) return;
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (Object.Alive(b) && b.isEnabled) Send(b, "OnEnable");
		}

		internal static void Activated(GameObject g)
		{
			foreach (var c in g.components.ToArray()) if (c is Behaviour b && Object.Alive(b)) Enable(b);
		}

		internal static void Deactivated(GameObject g)
		{
			foreach (var c in g.components.ToArray()) if (c is Behaviour b && b.awoken && b.isEnabled) Send(b, "OnDisable");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var r = new Routine { owner = owner };
			r.stack.Push(routine);
			if (!Step(r)) routines.Add(r);
			return r.handle;
		}

		/// <summary>Runs a coroutine to its next yield; true when it has ended.</summary>
		private static bool Step(Routine r)
		{
			r.lastStep = frames + 1;
			r.wait = null;
			while (r.stack.Count > 0)
			{
				var top = r.stack.Peek();
				if (!top.MoveNext()) { r.stack.Pop(); continue; }
				if (top.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
				if (top.Current is Coroutine c && !c.done) { r.wait = c; return false; }
				if (!(top.Current is Coroutine)) return false;
			}
			r.handle.done = true;
			return true;
		}

		private static void Finish(Routine r) { r.handle.done = true; routines.Remove(r); }

		internal static void ScheduleDestroy(Object o, float delay)
		{
			if (Object.Alive(o)) destroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		/// <summary>Destroys at once: OnDisable and OnDestroy as Unity sends them, then the object is null.</summary>
		private static void DestroyNow(Object o)
		{
			if (!Object.Alive(o) || o is Transform) return;
			if (o is GameObject g)
			{
				var tree = g.Tree();
				foreach (var x in tree) if (x.ActiveInHierarchy) Deactivated(x);
				foreach (var x in tree)
					foreach (var c in x.components.ToArray()) if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
				if ((object)g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
				foreach (var x in tree) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
			}
			else if (o is Component c)
			{
				if (c is Behaviour b && b.awoken)
				{
					if (b.isEnabled && b.go.ActiveInHierarchy) Send(b, "OnDisable");
					Send(b, "OnDestroy");
				}
				c.go.components.Remove(c);
				c.destroyed = true;
			}
			else
			{
				if (o is ScriptableObject) { Send(o, "OnDisable"); Send(o, "OnDestroy"); }
				o.destroyed = true;
			}
		}

		internal static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (var b in behaviours.ToArray()) if (Object.Alive(b) && b.go != null && b.go.ActiveInHierarchy) Send(b, "OnApplicationQuit");
		}

		internal static void Playing(AudioSource s) { if (!playing.Contains(s)) playing.Add(s); }

		internal static Object[] Find(Type type, bool includeInactive)
		{
			var found = objects.Where(o => Object.Alive(o) && type.IsInstanceOfType(o) && (includeInactive ||
				(o is GameObject g ? g.ActiveInHierarchy : !(o is Component c) || c.go.ActiveInHierarchy))).ToList();
			var result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		internal static GameObject FindGameObject(string name)
		{
			foreach (var o in objects) if (o is GameObject g && Object.Alive(g) && g.name == name && g.ActiveInHierarchy) return g;
			return null;
		}

		internal static Camera MainCamera()
		{
			var cams = objects.OfType<Camera>().Where(c => Object.Alive(c) && c.isEnabled && c.go.ActiveInHierarchy).ToList();
			return cams.FirstOrDefault(c => c.go.name == "Camera") ?? cams.FirstOrDefault();
		}

		/// <summary>Instantiate: clones the whole GameObject tree of the original (its root made active) and returns
		/// the clone's counterpart of the original. Fields are copied; references into the tree point at the clone.</summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.go;
			if (source == null)
			{
				var copy = original is Material m ? new Material(m) : original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			foreach (var g in source.Tree())
			{
				var ng = new GameObject(g.name) { activeSelf = g.activeSelf, layer = g.layer };
				map[g] = ng;
				if ((object)g != source) ng.transform.parentT = (Transform)map[g.transform.parentT];
				if ((object)ng.transform.parentT != null) ng.transform.parentT.children.Add(ng.transform);
				foreach (var c in g.components)
				{
					if (!Object.Alive(c)) continue;
					Component nc = c is Transform ? ng.transform : (Component)Activator.CreateInstance(c.GetType(), true);
					nc.go = ng;
					if (!(c is Transform)) ng.components.Add(nc);
					map[c] = nc;
					pairs.Add(new KeyValuePair<Component, Component>(c, nc));
				}
			}
			foreach (var p in pairs)
			{
				foreach (var f in Fields(p.Key.GetType()))
					f.SetValue(p.Value, CopyValue(f.GetValue(p.Key), f.GetValue(p.Value), map));
				(p.Value as Renderer)?.Cloned();
			}
			var root = ((GameObject)map[source]).transform;
			root.go.name = source.name + "(Clone)";
			root.localPosition = position ?? source.transform.position;
			root.localRotation = rotation ?? source.transform.rotation;
			root.localScale = source.transform.localScale;
			root.go.activeSelf = false;
			root.go.active = true;
			return map[original];
		}

		/// <summary>The instance fields a clone copies: all but the engine's own bookkeeping.</summary>
		private static FieldInfo[] Fields(Type type)
		{
			if (!fields.TryGetValue(type, out FieldInfo[] list))
			{
				var all = new List<FieldInfo>();
				for (Type t = type; t != typeof(Component); t = t.BaseType)
					all.AddRange(t.GetFields(AllInstance).Where(f => f.DeclaringType != typeof(Transform) || !f.Name.StartsWith("child") && f.Name != "parentT"));
				all.RemoveAll(f => f.Name == "awoken" || f.Name == "started");
				fields[type] = list = all.ToArray();
			}
			return list;
		}

		/// <summary>A field's value for a clone: Objects in the tree re-pointed, arrays and lists copied, serializable
		/// data copied; a collection the new instance made for itself is kept.</summary>
		private static object CopyValue(object value, object fresh, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out Object to) ? to : o;
			Type t = value.GetType();
			if (t.IsArray)
			{
				var a = (Array)value;
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), null, map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)value) l.Add(CopyValue(x, null, map));
				return l;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate) && !t.FullName.StartsWith("System.") && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var n = Activator.CreateInstance(t);
				for (Type b = t; b != null; b = b.BaseType)
					foreach (var f in b.GetFields(AllInstance)) f.SetValue(n, CopyValue(f.GetValue(value), null, map));
				return n;
			}
			return fresh ?? value;
		}
	}
}
