// Stand-in for the Unity engine (UnityEngine): text assets and Resources, read from Engine.DataPath/Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string content = "";
		internal byte[] data = new byte[0];
		public string text { get { return content; } }
		public byte[] bytes { get { return data; } }
	}

	/// <summary>Loads assets from Engine.DataPath/Resources: a TextAsset from its file (null when there is
	/// none), anything else (textures, materials) as a blank placeholder. The same path gives the same object.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			if (cache.TryGetValue(key, out var found) && Object.Alive(found)) return found;
			string full = Path.Combine(Engine.DataPath, "Resources", path);
			string dir = Path.GetDirectoryName(full), file = null;
			if (File.Exists(full)) file = full;
			else if (Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir))
					if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) { file = f; break; }
			Object result;
			if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
			{
				if (file == null) return null;
				result = new TextAsset { content = File.ReadAllText(file), data = File.ReadAllBytes(file) };
			}
			else result = (Object)Activator.CreateInstance(systemTypeInstance, true);
			result.name = Path.GetFileName(full);
			return cache[key] = result;
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Find(type, true); }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
