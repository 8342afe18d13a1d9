#if UNITY_EDITOR
using UnityEngine;
#endif

namespace Core.Utility {
	public static class Debug {
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void Assert(bool condition) {
#if UNITY_EDITOR
			if(!condition) {
				UnityEngine.Debug.LogError("Assert failed!");
				UnityEngine.Debug.Break();
			}
#endif
			}

		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void Assert(bool condition, string message) {
#if UNITY_EDITOR
			if(!condition) {
				UnityEngine.Debug.LogError("Assert failed! " + message);
				UnityEngine.Debug.Break();
			}
#endif
		}
	}
}
