/*
 * Static helpers for creating a new game object that carries one component, optionally named and
 * parented. They also check whether a component type has more than one live instance. They
 * instantiate a prefab as a typed component, using Unity's Instantiate while playing and
 * EditorBindings outside play mode.
 */
using System;
using UnityEngine;

namespace Core.Utility {
	public static class Components {
		public static T CreateComponent<T>() where T : Behaviour {
			GameObject gameObject = new GameObject();
			return gameObject.AddComponent<T>();
		}
		public static T CreateComponent<T>(string name) where T : Behaviour {
			GameObject gameObject = new GameObject(name);
			return gameObject.AddComponent<T>();
		}

		public static T CreateComponent<T>(Transform parent) where T : Behaviour {
			return new GameObject { transform = { parent = parent } }.AddComponent<T>();
		}
		public static T CreateComponent<T>(string name, Transform parent) where T : Behaviour {
			return new GameObject(name) { transform = { parent = parent } }.AddComponent<T>();
		}

		public static bool IsOnlyInstance<T>() where T : Behaviour {
			// Only a count of exactly 1 returns true, so both zero and several instances count as
			// not the only one.
			return UnityEngine.Object.FindObjectsOfType(typeof(T)).Length == 1;
		}

		public static void ShowErrorOnMultipleInstances<T>(T context) where T : Behaviour {
			if(!IsOnlyInstance<T>()) {
				UnityEngine.Debug.LogError(string.Format("Only one instance of {0} is allowed in this scene.", context.GetType().Name), context);
			}
		}


		public static T Instantiate<T>(UnityEngine.Object prefab) where T : Component {
			T instance = default(T);
			if(Application.isPlaying) {
				// The cast assumes the prefab object is itself a T; any other type throws
				// InvalidCastException.
				instance = (T)UnityEngine.Object.Instantiate(prefab);
			}
			else {
				instance = (T)EditorBindings.InstantiatePrefab(prefab);
			}
			return instance;
		}
	}
}
