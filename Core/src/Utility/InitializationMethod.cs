/*
 * Stores a delegate, supplied by the editor, for instantiating prefabs, which any code can read
 * through InstantiatePrefab.
 */
using System;

namespace Core.Utility
{
    public delegate UnityEngine.Object EditorInstantiate(UnityEngine.Object prefab);

    public static class EditorBindings
    {
        public static EditorInstantiate InstantiatePrefab { get; private set; }

        public static void Initialize(EditorInstantiate method)
        {
            // A null method is logged and ignored, leaving any delegate set earlier in place.
            if (method == null)
            {
                UnityEngine.Debug.LogError("The method parameter is null");
                return;
            }

            InstantiatePrefab = method;
            UnityEngine.Debug.Log("Editor bindings initialized");
        }

    }
}
