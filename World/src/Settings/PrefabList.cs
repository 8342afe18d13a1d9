/*
 * Serialized asset listing prefabs by object type. BuildMap turns that array into the lookup read
 * by both the indexer and Contains, so it must run before either one is used.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using World.Interfaces;

namespace World.Settings
{
	class PrefabList : ScriptableObject
	{
		[SerializeField]
		private PrefabListItem[] _entries = null;

		private Dictionary<ObjectType, PrefabListItem> map;

		public PrefabListItem this[ObjectType index]
		{
			get
			{
				// Types without an entry return null instead of throwing.
				if (this.map.ContainsKey(index)) return this.map[index];
				return null;
			}
		}

		public bool Contains(ObjectType type)
		{
			return this.map.ContainsKey(type);
		}

		public void BuildMap()
		{
			// The map is rebuilt from scratch on every call.
			this.map = new Dictionary<ObjectType, PrefabListItem>(ObjectTypeEqualityComparer.Default);
			for (int i = 0; i < this._entries.Length; ++i)
			{
				var entry = this._entries[i];

				if (entry == null)
				{
					Debug.LogWarning(string.Format("No prefab link for item number {0}.", i), this);
					continue;
				}

				// A type that is already mapped makes Add throw; the exception is logged, so the
				// first entry for a type wins.
				try
				{
					this.map.Add(entry.Type, entry);
				}
				catch (Exception e)
				{
					Debug.LogWarning(string.Format("Invalid entry in prefab map at index {0}.\n{1}", i, e), this);
				}
			}
		}
	}
}
