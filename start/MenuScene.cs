using UnityEngine;

/// <summary>
/// The main-menu scene ("Intro05", the first scene): the console flag, the constants and the
/// profile manager (kept across scenes, so made only the first time), the six menu layers with
/// their entries, the gallery, cards and times screens, the background, the camera and the sounds.
/// </summary>
public static class MenuScene
{
	public static void Build()
	{
		var b = new Builder();
		Builder.Add<IsOuya>(b.Obj("IsOuya"), "isOuya", Host.OnConsole);
		if(GameObject.Find("Profile Manager") == null)
		{
			Object.DontDestroyOnLoad(Builder.Add<Core.ConstantsComponent>(b.Obj("Constants"), "_constants", Assets.Constants()).gameObject);
			Object.DontDestroyOnLoad(Builder.Add<ProfileManager>(b.Obj("Profile Manager")).gameObject);
			if(Host.OnConsole)
			{
				Object.DontDestroyOnLoad(Builder.Add<OuyaGameObject>(b.Obj("OuyaGameObject"), "Purchasables", new[] { "full_game" }).gameObject);
				Builder.Add<OuyaIAP>(b.Obj("OuyaIAP"));
			}
		}
		var camera = b.Obj("Camera");
		Builder.Add<Camera>(camera);
		Builder.Add<MeshRenderer>(b.Obj("Overlay", camera));
		Builder.Add<MeshRenderer>(b.Obj("All"));
		var sounds = b.Obj("MenuSounds");
		Builder.Add<MenuSounds>(sounds, "_backSound", b.Child<AudioSource>("Back", sounds),
			"_browseSound", b.Child<AudioSource>("Browse", sounds), "_progressSound", b.Child<AudioSource>("Progress", sounds));

		var start = Layer(b, "Start", "Play", 0, 0, "goto Select", "Options", 0, -1, "goto Options",
			"Extras", 0, -2, "goto Extras", "Quit", 0, -3, "quit");
		Builder.Add(Entry(b, start, "Buy", 1, 0, "buy"), "DeactivateOnNonOuya");
		var select = Layer(b, "Select", "Slot1", 0, 0, "select 1", "Slot2", 0, -1, "select 2",
			"Slot3", 0, -2, "select 3", "Delete1", 1, 0, "delete 1", "Delete2", 1, -1, "delete 2", "Delete3", 1, -2, "delete 3",
			"Back", 0, -3, "goto Start");
		var slots = new GameObject[3];
		for(int i = 0; i < 3; i++)
		{
			slots[i] = b.Obj("Save" + (i + 1), select);
			foreach(var name in new[] { "Fire", "Portal", "Ice", "Heart1", "Heart2", "Heart3", "Heart4", "Ittle" })
				b.Obj(name, slots[i]);
			b.Child<TextMesh>("Time", slots[i]);
		}
		var options = Layer(b, "Options", "Sound", 0, 0, "sound", "Music", 0, -1, "music",
			"Time", 0, -2, "time", "Back", 0, -3, "goto Start");
		var extras = Layer(b, "Extras", "Back", 0, -3, "goto Start", "Gallery", 0, 0, "gallery",
			"Cards", 0, -1, "cards", "Times", 0, -2, "times");
		Builder.Set(extras.transform.Find("Gallery").GetComponent<MainMenuSelectable>(), "_disableMode", MainMenuSelectable.DisableMode.IfNoGallery);
		Builder.Set(extras.transform.Find("Cards").GetComponent<MainMenuSelectable>(), "_disableMode", MainMenuSelectable.DisableMode.IfNoCards);
		Builder.Set(extras.transform.Find("Times").GetComponent<MainMenuSelectable>(), "_disableMode", MainMenuSelectable.DisableMode.IfNoTimes);
		var cardsLayer = Layer(b, "Cards", "Back", 0, 0, "goto Extras");
		var timesLayer = Layer(b, "Times", "Back", 0, 0, "goto Extras");

		var gallery = b.Obj("GalleryScreen", null, false);
		var arrows = b.Obj("Arrows", gallery);
		b.Child<MeshRenderer>("Left", arrows);
		b.Child<MeshRenderer>("Right", arrows);
		var viewer = b.Obj("Viewer", gallery);
		Builder.Add<MainMenuGalleryScreen>(gallery, "_viewer", Builder.Add<GalleryViewer>(viewer, "_renderer", Builder.Add<MeshRenderer>(viewer)),
			"_arrowRoot", arrows, "_holder", Builder.Add<GalleryHolder>(gallery, "_allPictures", Assets.Gallery()),
			"_arrowFade", new AnimationCurve());
		var times = b.Obj("TimesScreen", null, false);
		Builder.Add<MainMenuTimesScreen>(times, "_all", b.Child<TextMesh>("All", times), "_firePortal", b.Child<TextMesh>("FirePortal", times),
			"_fireIce", b.Child<TextMesh>("FireIce", times), "_portalIce", b.Child<TextMesh>("PortalIce", times));
		var cardsMenu = b.Obj("Cards Menu");
		var cards = Builder.Add<MainMenuCardScreen>(cardsMenu, "_cardScreen", b.Fill(Builder.Add<CardInfoScreen>(b.Obj("CardsScreen", cardsMenu, false))),
			"_holder", Builder.Add<CardHolder>(cardsMenu, "_allCards", Assets.Cards()));


		// Awake runs in the order of making: a layer takes the entries still active when it wakes,
		// so it is made after them (the buy entry has hidden itself off the console by then), and
		// the controller, which begins the Start layer, last.
		var layers = new[] { Awake<MainMenuLayer>(start), Awake<SelectSaveLayer>(select), Awake<MainMenuLayer>(options),
			Awake<MainMenuLayer>(extras), Awake<MainMenuLayer>(cardsLayer), Awake<MainMenuLayer>(timesLayer) };
		Builder.Set(layers[1], "saveFileDisplayers", slots);
		Builder.Add<MainMenuController>(b.Obj("Main Menu"), "layers", layers,
			"_gallery", gallery.GetComponent<MainMenuGalleryScreen>(), "_cards", cards, "_times", times.GetComponent<MainMenuTimesScreen>());
	}

	/// <summary>
	/// A layer's object with its entries given as name, x, y, command.
	/// </summary>
	static GameObject Layer(Builder b, string name, params object[] entries)
	{
		var layer = b.Obj(name);
		for(int i = 0; i < entries.Length; i += 4)
			Entry(b, layer, (string)entries[i], (int)entries[i + 1], (int)entries[i + 2], (string)entries[i + 3]);
		return layer;
	}

	/// <summary>
	/// The layer component on a built layer; its first entry is selected when it first begins.
	/// </summary>
	static T Awake<T>(GameObject layer) where T : MainMenuLayer
	{
		return Builder.Add<T>(layer, "currentSelectable", layer.GetComponentInChildren<MainMenuSelectable>());
	}

	static GameObject Entry(Builder b, GameObject layer, string name, int x, int y, string command)
	{
		var entry = b.Obj(name, layer);
		Builder.Add<MainMenuSelectable>(entry, "_x", x, "_y", y, "_command", command);
		b.Child<PackedSprite>("Sprite", entry);
		return entry;
	}
}
