/*
 * Turns the authored particle table into a name-to-prefab lookup, building a new dictionary on
 * every GetMap call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemMap : ScriptableObject
{
	[SerializeField]
	private TableEntry[] _entries;

    [System.Serializable]
    class TableEntry
    {
        [SerializeField]
        private string _id;
        [SerializeField]
        private Transform _sprite;
		[SerializeField]
		private int _poolSize;

		public string Id
		{
			get{ return _id; }
		}
		public Transform Sprite
		{
			get{ return _sprite; }
		}
		public int PoolSize
		{
			get{ return _poolSize; }
		}
    }

	/// <summary>
	/// Indexes the authored array directly rather than by id, so index must follow the table order.
	/// </summary>
	public int GetPoolSize(int index)
	{
		return _entries[index].PoolSize;
	}

	public Dictionary<string, Transform> GetMap()
	{
		var result = new Dictionary<string, Transform>();
		for (int i = 0; i < _entries.Length; ++i)
		{
			var entry = _entries[i];

			if (entry.Sprite == null)
			{
				Debug.LogWarning(string.Format("No prefab link for {0}.", entry.Id), this);
				continue;
			}

			// A zero pool size only logs a warning; the entry is still added.
			if (entry.PoolSize == 0)
			{
				Debug.LogWarning(string.Format("Poolsize equals zero for {0}", entry.Id), this);
			}

			// A repeated or null id makes Add throw; it is logged with its index and skipped,
			// keeping the first.
			try
			{
				result.Add(entry.Id, entry.Sprite);
			}
			catch (Exception ex)
			{
				Debug.LogWarning(string.Format("Invalid entry in particle system map at index {0}.\n{1}", i, ex), this);
			}
		}

		return result;
	}
}
