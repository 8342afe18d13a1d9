using System.Reflection;
using UnityEngine;

/// <summary>
/// Makes a scene's objects as Unity's loader did; the engine's loader holds back Awake until the
/// builder returns, so fields set here are set before it. Objects made with active false stay
/// inactive: screens shown later, and prefabs, which Instantiate clones.
/// </summary>
public class Builder
{
	public GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if(parent != null)
			go.transform.parent = parent.transform;
		go.active = active;
		return go;
	}

	/// <summary>
	/// Adds a component and sets its fields, given as name, value pairs.
	/// </summary>
	public static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		var c = go.AddComponent<T>();
		Set(c, fields);
		return c;
	}

	/// <summary>
	/// Adds a component of a class that is internal to its part, named by its full name.
	/// </summary>
	public static Component Add(GameObject go, string type, params object[] fields)
	{
		var c = go.AddComponent(Type(type));
		Set(c, fields);
		return c;
	}

	public static System.Type Type(string name)
	{
		foreach(var part in new[] { typeof(Services), typeof(World.Settings.WorldFactorySettings), typeof(Core.Constants) })
		{
			var type = part.Assembly.GetType(name);
			if(type != null)
				return type;
		}
		throw new System.ArgumentException("No type " + name);
	}

	public static object Get(object target, string field)
	{
		for(var type = target.GetType(); type != null; type = type.BaseType)
		{
			var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(f != null)
				return f.GetValue(target);
		}
		throw new System.MissingFieldException(target.GetType().Name, field);
	}

	public static void Set(object target, params object[] fields)
	{
		for(int i = 0; i < fields.Length; i += 2)
			Engine.SetField(target, (string)fields[i], fields[i + 1]);
	}

	/// <summary>
	/// A child holding one component, set as Add sets it.
	/// </summary>
	public T Child<T>(string name, GameObject parent, params object[] fields) where T : Component
	{
		return Add<T>(Obj(name, parent), fields);
	}

	/// <summary>
	/// Sets each serialized field still null to what the scene file would hold: a component of
	/// the object itself (not for a Transform) or, failing that, on a child named after the field (one for an array;
	/// game components filled in turn, two levels deep; a sound with a blank clip a second long),
	/// a GameObject child, a blank asset of a ScriptableObject type, or a flat curve. A field named "...Prefab" gets an inactive root.
	/// </summary>
	public T Fill<T>(T c, int depth = 2) where T : Component
	{
		for(var type = c.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if(field.GetValue(c) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
					continue;
				var t = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
				bool prefab = field.Name.EndsWith("Prefab");
				object value = null;
				if(t == typeof(GameObject))
					value = Obj(field.Name.TrimStart('_'), prefab ? null : c.gameObject, !prefab);
				else if(typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (value = t == typeof(Transform) ? null : System.Array.Find(c.GetComponents<Component>(), t.IsInstanceOfType)) == null && (depth > 0 || t.Namespace == "UnityEngine"))
				{
					var child = Obj(field.Name.TrimStart('_'), prefab ? null : c.gameObject, !prefab);
					value = t == typeof(Transform) ? child.transform : child.AddComponent(t);
					if(value is AudioSource)
						((AudioSource)value).clip = new AudioClip { name = child.name, length = 1f };
					if(t.Namespace != "UnityEngine")
						Fill((Component)value, depth - 1);
				}
				else if(typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
					value = Assets.Create(t, t.Name);
				else if(t == typeof(AnimationCurve))
					value = new AnimationCurve();
				if(value == null)
					continue;
				if(field.FieldType.IsArray)
				{
					var array = System.Array.CreateInstance(t, 1);
					array.SetValue(value, 0);
					value = array;
				}
				field.SetValue(c, value);
			}
		return c;
	}
}
