// Stand-in for the Unity engine (UnityEngine): Debug, Time, Input, KeyCode and Application.
using System;

namespace UnityEngine
{
	/// <summary>Prints each message as one line on standard error.</summary>
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void Break() { }
	}

	/// <summary>Game time: each frame lasts 1/60 s; timeScale is only kept.</summary>
	public static class Time
	{
		internal const float Step = 1f / 60f;
		public static float deltaTime { get { return Step; } }
		public static float fixedDeltaTime { get { return Step; } }
		public static float time { get { return Engine.frames * Step; } }
		public static float realtimeSinceStartup { get { return Engine.frames * Step; } }
		public static float timeScale { get; set; } = 1f;
	}

	public enum KeyCode
	{
		None = 0,
		Menu = 319,
		Joystick1Button8 = 358,
		Joystick1Button9 = 359,
		Joystick1Button10 = 360,
		Joystick1Button11 = 361,
	}

	/// <summary>Named buttons, axes and keys as the start program sets them (Engine.SetButton and friends).</summary>
	public static class Input
	{
		public static float GetAxisRaw(string axisName)
		{
			if (Engine.axes.TryGetValue(axisName, out float v)) return v;
			return GetButton(axisName) ? 1f : 0f;
		}
		public static bool GetButton(string buttonName) { return Engine.buttons.Held(buttonName); }
		public static bool GetButtonDown(string buttonName) { return Engine.buttons.Down(buttonName); }
		public static bool GetButtonUp(string buttonName) { return Engine.buttons.Up(buttonName); }
		public static bool GetKey(KeyCode key) { return Engine.keys.Held(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.keys.Down(key); }
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

		/// <summary>Loads the scene at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.pendingLoad = name; }
		public static AsyncOperation LoadLevelAsync(string levelName) { LoadLevel(levelName); return new AsyncOperation(); }
		public static void Quit() { Engine.Quit(); }
	}
}
