using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the host's part: registers the scene builders, starts the first scene, runs the frames a
/// script asks for with the input it holds, and reads the status line off the game's objects.
/// </summary>
public static class Host
{
	/// <summary>
	/// True for the console build: IsOuya on, and the billing objects in the first scene.
	/// </summary>
	public static bool OnConsole { get; private set; }

	/// <summary>
	/// A level file to build the world from instead of the level files: the "Load" scene sets it
	/// as Load.Path, which the menu clears on starting a game.
	/// </summary>
	public static string Level { get; set; }

	public static void Setup(string saveDir, bool console)
	{
		OnConsole = console;
		// A new run starts as a new program does: the update manager's static lists gone with the
		// last run's scene (its OnDestroy touches only them), and no sprite layer paused.
		typeof(Core.UpdateManager).GetMethod("OnDestroy", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Core.UpdateManager)), null);
		foreach(SpriteLayer layer in Enum.GetValues(typeof(SpriteLayer)))
			SpriteAnimationPump.SetPause(layer, false);
		Engine.Reset();
		Engine.PersistentDataPath = saveDir;
		Engine.RegisterScene("Intro05", MenuScene.Build);
		Engine.RegisterScene("Restart", MenuScene.Build);
		Engine.RegisterScene("Load", () => { Load.Path = Level; new GameObject("Load").AddComponent<Load>(); });
		Engine.RegisterScene("World", WorldScene.Build);
		Engine.LoadScene("Intro05");
	}

	/// <summary>
	/// Runs the script to its end or until the game quits. Returns the exit code: 0, or 1 after an
	/// exception in a frame, whose stack goes to standard error.
	/// </summary>
	public static int Run(TextReader script, TextWriter output)
	{
		string line;
		while(!Engine.QuitRequested && (line = script.ReadLine()) != null)
		{
			var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if(w.Length == 0 || w[0].StartsWith("#"))
				continue;
			try
			{
				switch(w[0])
				{
				case "frames": Frames(int.Parse(w[1])); break;
				case "press": Hold(Name(w, 0), true, 1, 1); break;
				case "hold": Hold(Name(w, 1), true, 1, int.Parse(w[w.Length - 1])); break;
				case "axis": Hold(Name(w, 2), false, float.Parse(w[w.Length - 2], CultureInfo.InvariantCulture), int.Parse(w[w.Length - 1])); break;
				case "status": output.WriteLine(Status()); break;
				case "quit": Application.Quit(); break;
				default: throw new FormatException("Unknown script line: " + line);
				}
			}
			catch(Exception e)
			{
				Console.Error.WriteLine(e);
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// The input's name: the words after the command but the last n (names such as "Joy1 Axis 1"
	/// hold spaces).
	/// </summary>
	static string Name(string[] w, int n)
	{
		return string.Join(" ", w, 1, w.Length - 1 - n);
	}

	/// <summary>
	/// Holds an axis, or a button (with its axis at 1, as the game reads "Attack" both ways), for n
	/// frames, then lets go for one frame, so that the game sees the release before the next line.
	/// </summary>
	static void Hold(string name, bool button, float value, int n)
	{
		Engine.SetButton(name, button);
		Engine.SetAxis(name, value);
		Frames(n);
		Engine.SetButton(name, false);
		Engine.SetAxis(name, 0);
		Frames(1);
	}

	static void Frames(int n)
	{
		for(int i = 0; i < n && !Engine.QuitRequested; i++)
			Engine.Frame();
	}

	/// <summary>
	/// One line of what the screen shows: the scene, then the menu's layer and highlighted entry or
	/// open screen, or the world's place, the player, the HUD's tool icons shown, the room's live
	/// enemies with their tiles (and whether frozen), its standing chests and stairs and the pause mode;
	/// then the texts shown.
	/// </summary>
	public static string Status()
	{
		string s = "scene " + Engine.LoadedScene;
		var menu = UnityEngine.Object.FindObjectsOfType(typeof(MainMenuController)).FirstOrDefault() as MainMenuController;
		if(menu != null)
			s += MenuStatus(menu);
		else if(Services.World != null)
			s += WorldStatus();
		var texts = UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>()
			.Where(t => !string.IsNullOrEmpty(t.text) && t.transform.lossyScale.x != 0f).Select(t => " \"" + t.text.Replace("\n", "|") + "\"");
		return s + string.Concat(texts);
	}

	static string MenuStatus(MainMenuController menu)
	{
		string s = " layer " + menu.Layer;
		foreach(var screen in new[] { "GalleryScreen", "CardsScreen", "TimesScreen" })
			if(GameObject.Find(screen) != null)
				s += " screen " + screen;
		if(menu.Layer != MainMenuLayer.Layer._NUM && menu.ActualLayer.gameObject.active)
		{
			var entry = Builder.Get(menu.ActualLayer, "currentSelectable") as MainMenuSelectable;
			s += " entry " + (entry == null ? "-" : entry.name);
		}
		if(menu.Layer == MainMenuLayer.Layer.Select)
			for(int i = 1; i <= 3; i++)
			{
				var slot = GameObject.Find("Save" + i).transform;
				var shown = slot.GetComponentsInChildren<Transform>().Where(t => t != slot)
					.Select(t => t.GetComponent<TextMesh>() != null ? t.GetComponent<TextMesh>().text : t.name).ToArray();
				s += " save" + i + " " + (shown.Length == 0 ? "empty" : string.Join(",", shown));
			}
		var global = GameObject.Find("Profile Manager").GetComponent<ProfileManager>().GlobalProfile;
		s += string.Format(CultureInfo.InvariantCulture, " sound {0:0.0} music {1:0.0} time {2}",
			AudioManager.SoundMultiplier, MusicPlayer.MusicMultiplier, global.DisplayTime ? "on" : "off");
		if(IsOuya.WellIsIt)
			s += IsOuya.BoughtFullgame ? " full" : " demo";
		return s;
	}

	static string WorldStatus()
	{
		var world = Services.World;
		string s = "";
		if(world.ActiveRoomID != null)
		{
			var room = world.ActiveRoomID.Data.Index;
			s += string.Format(" zone {0} floor {1} room {2},{3}", world.ActiveZone.Name, world.ActiveFloor.Index, room.X, room.Y);
		}
		var player = Services.Player;
		if(player != null)
		{
			var tile = Core.Utility.Position.ToTilePosition(player.Character.FeetPosition);
			s += string.Format(" tile {0},{1} facing {2} health {3}", tile.X, tile.Y, player.Facing, player.Health);
		}
		var mecha = Enemy.CurrentBoss as MechaItan;
		if(mecha != null)
		{
			var at = Core.Utility.Position.ToTilePosition(mecha.Character.FeetPosition);
			if(MechaItan.IsSpawned)
				s += string.Format(" boss {0} health {1} at {2},{3}", mecha.CurrentPhase, mecha.Character.Health, at.X, at.Y);
		}
		else if(Enemy.CurrentBoss != null)
			s += " boss health " + Enemy.CurrentBoss.Character.Health;
		var music = Services.AudioManager.MusicPlayer;
		if(music != null)
			s += " music " + string.Join(",", music.Tracks.Where(t => t.Value.IsOngoing).Select(t => t.Key + ":" + Builder.Get(t.Value, "state")));
		s += string.Format(" hud health {0} coins {1}", Services.HUD.Health, Builder.Get(Services.HUD, "coinNumber"));
		var icons = ((Component)Builder.Get(Services.HUD, "_toolButtons")).GetComponentsInChildren<MeshRenderer>()
			.Where(r => r.enabled && !r.name.StartsWith("Button")).Select(r => r.name).ToArray();
		s += " tools " + (icons.Length == 0 ? "-" : string.Join(",", icons));
		int lit = UnityEngine.Object.FindObjectsOfType(typeof(World.Settings.PrefabListItem)).Cast<World.Settings.PrefabListItem>().Where(o => o.Type == World.ObjectType.TriggerTorch)
			.Cast<World.Interfaces.ITriggerObject>().Count(t => t.Trigger != null && (t.Trigger.IsActivated || t.Trigger.IsGroupActivated));
		if(lit > 0)
			s += " torches lit " + lit;
		foreach(var e in UnityEngine.Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().Select(e => (e, tile: Core.Utility.Position.ToTilePosition(e.Position2D.Position)))
			.Where(e => e.e.IsAlive && world.ActiveRoomID != null && Core.Utility.Position.ToRoomIndex(e.tile) == world.ActiveRoomID.Data.Index))
			s += string.Format(" {0} {1},{2}{3}", e.e.GetType().Name, e.tile.X, e.tile.Y, e.e.IsFrozen ? " frozen" : "");
		foreach(var t in UnityEngine.Object.FindObjectsOfType(typeof(TileObject)).Cast<TileObject>().Where(t => (t is Chest || t is NewStair) && t.Collider.IsRegistered)
			.Select(t => (t, tile: Core.Utility.Position.ToTilePosition(Position2D.FromVector3(t.transform.position))))
			.Where(t => world.ActiveRoomID != null && Core.Utility.Position.ToRoomIndex(t.tile) == world.ActiveRoomID.Data.Index))
			s += string.Format(" {0} {1},{2}", t.t.GetType().Name, t.tile.X, t.tile.Y);
		if(world.ItansShoppe != null && world.ItansShoppe.IsInItan)
			s += " shop " + ((ItansShoppe)world.ItansShoppe).SelectedItem;
		s += " mode " + Input.Manager.CurrentLayer;
		var pause = (PauseMenuController)UnityEngine.Object.FindObjectsOfType(typeof(PauseMenuController)).First();
		if(GameObject.Find("CardInfoScreen") != null)
			s += " screen CardInfoScreen";
		else if(pause.Layer != PauseMenuLayer.Layer._NUM)
			s += string.Format(CultureInfo.InvariantCulture, " pause {0} entry {1} sound {2:0.0} music {3:0.0}", pause.Layer,
				((PauseMenuObject)Builder.Get(pause.ActualLayer, "currentSelectable")).name, AudioManager.SoundMultiplier, MusicPlayer.MusicMultiplier);
		return s + (Input.Manager.CurrentLayer == Input.Layer.Map ? MapStatus() : "");
	}

	/// <summary>
	/// The rooms the open map draws, read off its texture (one pixel a tile, a room part 17 by 13
	/// one room in from the edges), the player's room marked with a star.
	/// </summary>
	static string MapStatus()
	{
		var map = (Map)UnityEngine.Object.FindObjectsOfType(typeof(Map)).First();
		var pixels = (Color[])Builder.Get(((Renderer)Builder.Get(map, "_renderer")).material.mainTexture, "pixels");
		var here = (Color)Builder.Get(map, "_playerRoomColor");
		string s = " map";
		for(int y = 0; y < 8; y++)
			for(int x = 0; x < 7; x++)
			{
				var part = Enumerable.Range(0, 17 * 13).Select(i => pixels[((y + 1) * 13 - 1 + i / 17) * 153 + (x + 1) * 17 + 1 + i % 17]).Where(c => c.a > 0).ToList();
				if(part.Count > 0)
					s += " " + x + "," + y + (part.Contains(here) ? "*" : "");
			}
		return s;
	}
}
