/*
 * Asset exposing editor-assigned world-building inputs: the prefab list, the normal and debug
 * level files, the wall shadow map, and a debug-world switch taken from the LocalDebug asset.
 */
using Core.ConstantTypes;

using UnityEngine;

namespace World.Settings
{
	public class WorldFactorySettings : ScriptableObject
	{
		[SerializeField]
		private PrefabList _prefabMap = null;
		[SerializeField]
		private TextAsset[] _levelFiles = null;
		[SerializeField]
		private LocalDebug _localDebug = null;
		[SerializeField]
		private TextAsset[] _debugLevelFiles = null;
		[SerializeField]
		private WallShadowMap _wallShadowMap = null;

		internal PrefabList PrefabList
		{
			get { return this._prefabMap; }
		}

		internal TextAsset[] LevelFiles
		{
			get { return this._levelFiles; }
		}

		internal TextAsset[] DebugLevelFiles
		{
			get { return this._debugLevelFiles; }
		}

		internal WallShadowMap WallShadowMap
		{
			get { return this._wallShadowMap; }
		}

		internal bool UseDebugWorld
		{
			// Reads through _localDebug, so that reference must be assigned before this property
			// is used.
			get { return this._localDebug.DebugWorld; }
		}
	}
}
