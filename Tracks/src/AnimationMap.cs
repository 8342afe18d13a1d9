/*
 * Holds the authored animation prefab table plus per-tileset overrides and floor textures, and
 * turns them into one lookup and one floor texture per tileset. The first GetMap or
 * GetFloorTexture call runs Initialize, which fills both arrays; later calls read the cache by
 * tileset index.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationMap : ScriptableObject
{
	[SerializeField]
	private Texture _floorTexture;

	[SerializeField]
	private TableEntry[] _entries;
	[SerializeField]
	private Tileset[] _tileSets;

	private Dictionary<string, PackedSprite>[] cached;
	private Texture[] floors;

    [System.Serializable]
    class TableEntry
    {
        [SerializeField]
        private string _id;
        [SerializeField]
        private PackedSprite _sprite;

		public string Id
		{
			get{ return _id; }
		}
		public PackedSprite Sprite
		{
			get{ return _sprite; }
		}
    }

	[System.Serializable]
	class Tileset
	{
		[SerializeField]
		private string _tilesetName;
		public Texture _floorTexture;
		public TableEntry[] _entries;

		public string TileSetName
		{
			get
			{
				return _tilesetName;
			}
		}
	}

	/// <summary>
	/// Each tileset's lookup starts from the shared entries, and its own entries replace any with
	/// the same id; a tileset without a floor texture falls back to the shared one.
	/// </summary>
	private void Initialize()
	{
		var map = ToDictionary(_entries);
		cached = new Dictionary<string, PackedSprite>[_tileSets.Length];
		floors = new Texture[cached.Length];
		for (int i = 0; i < cached.Length; ++i)
		{
			cached[i] = CreateTileset(map, ToDictionary(_tileSets[i]._entries));
			if (_tileSets[i]._floorTexture == null)
			{
				floors[i] = _floorTexture;
			}
			else 
			{
				floors[i] = _tileSets[i]._floorTexture;
			}
		}
	}

	public Dictionary<string, PackedSprite> GetMap(int tilesetIndex)
	{
		if (cached == null)
		{
			Initialize();
		}

		return cached[tilesetIndex];
	}

	public Texture GetFloorTexture(int tilesetIndex)
	{
		if (floors == null)
		{
			Initialize();
		}
		return floors[tilesetIndex];
	}

    private static Dictionary<string, PackedSprite> ToDictionary(TableEntry[] entries)
    {
		var result = new Dictionary<string, PackedSprite>();
		for (int i = 0; i < entries.Length; ++i)
		{
			var entry = entries[i];
			
			if (entry.Sprite == null)
			{
				Debug.LogWarning(string.Format("No prefab link for {0}.", entry.Id));
				continue;
			}

			// Dictionary.Add throws on a repeated or null id; that entry is logged with its index
			// and skipped, so the first entry with an id wins.
			try
			{
				result.Add(entry.Id, entry.Sprite);
			}
			catch (System.Exception ex)
			{
				Debug.LogWarning(string.Format("Invalid entry in prefab map at index {0}.\n{1}", i, ex));
			}
		}

		return result;
    }

	private static Dictionary<string, PackedSprite> CreateTileset(Dictionary<string, PackedSprite> main, Dictionary<string, PackedSprite> tileset)
	{
		// Example: main {A:a1, B:b1} with tileset {B:b2, C:c} gives {A:a1, B:b2, C:c}.
		var result = new Dictionary<string, PackedSprite>(main);
		foreach (var pair in tileset)
		{
			result[pair.Key] = pair.Value;
		}

		return result;
	}
}
