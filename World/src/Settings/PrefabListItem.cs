using UnityEngine;
using System;

namespace World.Settings {
	/// <summary>
	/// A class that sits on a prefab so that the level file can grab the prefab and spawn the objects to populate the level.
	/// </summary>
	public abstract class PrefabListItem : MonoBehaviour {
		/// <summary>
		/// The type that determines how the level file reads this.
		/// </summary>
		public abstract ObjectType Type {get;}
	}
}
