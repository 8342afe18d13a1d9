using UnityEngine;

/// <summary>
/// The pause menu's pages, in the order of PauseMenuLayer.Layer, kept inactive until the menu
/// opens: Start (resume, cards, options, restart the room, quit, and the console's buy) and
/// Options (sound, music, the play-time checkmark, back).
/// </summary>
public static class PauseMenu
{
	public static PauseMenuLayer[] Layers(Builder b, GameObject pause)
	{
		var start = Layer(b, pause, "Start", "resume", "Resume", 0, 0, "resume", "Cards", 0, -1, "showcards",
			"Options", 0, -2, "goto Options", "Reset", 0, -3, "reset", "Quit", 0, -4, "quit");
		var buy = b.Obj("Buy", start.gameObject);
		Builder.Add<PauseMenuObject>(buy, "_x", 1, "_y", 0, "_command", "buy");
		Builder.Add(buy, "DeactivateOnNonOuya");
		var options = Layer(b, pause, "Options", "goto Start", "Sound", 0, 0, "sound", "Music", 0, -1, "music", "Back", 0, -3, "goto Start");
		var time = b.Obj("Time", options.gameObject);
		Builder.Add<MeshRenderer>(time);
		Builder.Add<PauseMenuCheckmark>(time, "_x", 0, "_y", -2, "_command", "time");
		return new[] { start, options };
	}

	/// <summary>
	/// A page with its escape command and its entries given as name, x, y, command; the first
	/// entry is selected when the page first begins.
	/// </summary>
	static PauseMenuLayer Layer(Builder b, GameObject pause, string name, string escape, params object[] entries)
	{
		var layer = b.Obj(name, pause, false);
		for(int i = 0; i < entries.Length; i += 4)
			Builder.Add<PauseMenuObject>(b.Obj((string)entries[i], layer), "_x", entries[i + 1], "_y", entries[i + 2], "_command", entries[i + 3]);
		return Builder.Add<PauseMenuLayer>(layer, "_escapeCommand", escape, "currentSelectable", layer.transform.Find((string)entries[0]).GetComponent<PauseMenuObject>());
	}
}
