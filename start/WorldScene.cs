using System.IO;
using System.Linq;
using UnityEngine;
using World.Settings;

/// <summary>
/// The "World" scene: the update and input managers, "Services" with its managers and every
/// serialized field, "Rendering" with the cameras, the HUD and its screens and the water meshes, and
/// the pause menu.
/// The world itself is built at run time from the level files that the settings hold.
/// </summary>
public static class WorldScene
{
	public static void Build()
	{
		var b = new Builder();
		Builder.Add<Input.Manager>(b.Obj("Input Manager"));
		Builder.Add<Core.UpdateManager>(b.Obj("Update Manager"));

		var rendering = b.Obj("Rendering");
		var hudObject = Camera(b, "HUDCamera", rendering);
		var hudCamera = b.Fill(Builder.Add<HUDCamera>(hudObject, "_renderPlane", b.Child<MeshRenderer>("RenderPlane", hudObject).transform,
			"_timeDisplayer", b.Child<TextMesh>("Time", b.Obj("TimeDisplay", hudObject))));
		var cardScreen = b.Fill(b.Child<CardInfoScreen>("CardInfoScreen", hudCamera.gameObject));
		var info = b.Obj("InfoScreen", hudCamera.gameObject);
		Builder.Add<InfoScreen>(info, "_tippsiesTips", b.Fill(b.Child<TippsiesTips>("TippsiesTips", info)), "_cardInfoScreen", cardScreen);
		b.Fill(info.GetComponent<InfoScreen>());
		var worldCamera = Camera(b, "WorldCamera", rendering);
		Builder.Add<WorldCamera>(worldCamera, "_hudCamera", hudCamera, "_curtains", b.Fill(b.Child<Curtains>("Curtains", worldCamera)),
			"_infoScreen", info.GetComponent<InfoScreen>(), "_topLayerPlane", b.Child<MeshRenderer>("TopLayer", worldCamera));
		var playerCamera = Builder.Add<PlayerCamera>(Camera(b, "PlayerCamera", rendering));
		var lightCamera = Builder.Add<LightCamera>(Camera(b, "LightCamera", rendering), "_hudCamera", hudCamera);
		var post = Camera(b, "PostProcessCamera", rendering);
		var postProcess = Builder.Add<PostProcessCamera>(post, "_overlayShader", b.Fill(Builder.Add<Overlay>(post)));
		var hud = b.Obj("HUD", rendering);
		var tools = ToolButtons(b, hud);
		b.Fill(Builder.Add<HUD>(hud, "_map", b.Fill(b.Child<Map>("Map", hud)), "_toolButtons", tools,
			"_saving", b.Child<MeshRenderer>("Icon", b.Obj("Saving", hud)).transform.parent.gameObject));

		var prefabs = Prefabs.All(b);
		var shadows = Prefabs.WallShadows(b);
		var services = b.Obj("Services");
		b.Fill(Builder.Add<Services>(services,
			"_coroutineManager", b.Child<CoroutineManager>("CoroutineManager", services),
			"_collisionManager", b.Child<Core.Collision.CollisionManager>("CollisionManager", services),
			"_audioManager", b.Fill(b.Child<AudioManager>("AudioManager", services)),
			"_particleSystemManager", b.Child<ParticleSystemManager>("ParticleSystemManager", services, "_entryMap", Assets.Particles(b)),
			"_animationManager", b.Child<AnimationManager>("AnimationManager", services, "_animationMap", Assets.Animations(b, prefabs.Select(p => p.GetType().Name))),
			"_HUD", hud.GetComponent<HUD>(),
			"_textFetcher", b.Child<TextFetcher>("TextFetcher", services),
			"_itansShoppePrefab", Shop.Prefab(b),
			"_sparkleManager", b.Fill(b.Child<SparkleManager>("SparkleManager", services)),
			"_cutsceneManager", b.Child<CutsceneManager>("CutsceneManager", services, "_cutscenes", new[] { Cutscene(b, 20, "CaveTalk1", "CaveTalk2") }),
			"_worldCamera", worldCamera.GetComponent<WorldCamera>(), "_playerCamera", playerCamera, "_lightCamera", lightCamera,
			"_postProcessCamera", postProcess, "_hudCamera", hudCamera,
			"_settings", Settings(prefabs, shadows, false), "_demoSettings", Settings(prefabs, shadows, true),
			"_cardHolder", b.Child<CardHolder>("CardHolder", services, "_allCards", Assets.Cards())));

		// The water meshes the world camera moves into place in their rooms.
		foreach(var mesh in new[] { "FxMesh3-5", "FxMesh4-6", "FxMesh7-4" })
			b.Child<MeshRenderer>(mesh, rendering);

		var pause = b.Obj("PauseMenu");
		var pages = PauseMenu.Layers(b, pause);
		Builder.Add<PauseMenuController>(pause, "layers", pages, "_cardScreen", cardScreen, "_textMesh", b.Child<TextMesh>("PlayTime", pages[0].gameObject));
	}

	/// <summary>
	/// A cutscene prefab of the given id: a step a text, the left side speaking first, then they
	/// take turns; its fader, text background and pointer planes and the four portraits.
	/// </summary>
	static CutsceneManager.Entry Cutscene(Builder b, int id, params string[] texts)
	{
		var prefab = b.Obj("Cutscene" + id, null, false);
		var steps = texts.Select((t, i) => new CutsceneSteps.Step { Text = t, LeftFocused = i % 2 == 0, RightFocused = i % 2 == 1 }).ToArray();
		var text = b.Child<CutsceneText>("Text", prefab);
		b.Child<TextMesh>("Line", text.gameObject);
		var fields = new System.Collections.Generic.List<object> { "_cutsceneSteps", b.Child<CutsceneSteps>("Steps", prefab, "_steps", steps), "_cutsceneText", text };
		foreach(var plane in new[] { "_textBackground", "_faderObject", "_pointer" })
			fields.AddRange(new object[] { plane, b.Child<MeshRenderer>(plane.TrimStart('_'), prefab).gameObject });
		foreach(var side in new[] { "_leftSprite", "_leftBackSprite", "_rightSprite", "_rightBackSprite" })
			fields.AddRange(new object[] { side, Builder.Add<PackedSprite>(b.Child<MeshRenderer>(side.TrimStart('_'), prefab).gameObject) });
		return new CutsceneManager.Entry { ID = id, Prefab = Builder.Add<CutsceneController>(prefab, fields.ToArray()) };
	}

	static GameObject Camera(Builder b, string name, GameObject parent)
	{
		var go = b.Obj(name, parent);
		Builder.Add<Camera>(go);
		return go;
	}

	/// <summary>
	/// The tool icons, with the renderers ToolButtons switches by name.
	/// </summary>
	static ToolButtons ToolButtons(Builder b, GameObject hud)
	{
		var root = b.Obj("ToolButtons", hud);
		var groups = new GameObject[4];
		string[][] names = { new[] { "Sword", "Stick" }, new[] { "IceWand", "IceWandLocked" }, new[] { "PortalWand", "PortalWandLocked" }, new[] { "PortalBlock", "PortalBlockLocked" } };
		for(int i = 0; i < 4; i++)
		{
			groups[i] = b.Obj(names[i][0] + "Button", root);
			foreach(var name in i == 0 ? names[i] : names[i].Concat(new[] { "Button", "ButtonLocked", "Empty" }))
				b.Child<MeshRenderer>(name, groups[i]);
		}
		return Builder.Add<ToolButtons>(root, "_weapon", groups[0], "_icewand", groups[1], "_teleportWand", groups[2], "_teleportTarget", groups[3]);
	}

	/// <summary>
	/// Full or demo world settings: the prefab list, the level files (the demo has the files whose
	/// name begins with "demo", the full game the others).
	/// </summary>
	static WorldFactorySettings Settings(PrefabListItem[] prefabs, World.WallShadowMap shadows, bool demo)
	{
		var levels = Directory.GetFiles(Path.Combine(Engine.DataPath, "levels"), "*.txt").OrderBy(f => f)
			.Select(f => Assets.Text(Path.GetFileNameWithoutExtension(f), f)).ToArray();
		var own = levels.Where(l => l.name.ToLower().StartsWith("demo") == demo).ToArray();
		var settings = (WorldFactorySettings)Assets.Create(typeof(WorldFactorySettings), demo ? "DemoSettings" : "Settings");
		var prefabList = Assets.Create(Builder.Type("World.Settings.PrefabList"), "PrefabList");
		Builder.Set(prefabList, "_entries", prefabs);
		Builder.Set(settings, "_prefabMap", prefabList, "_levelFiles", own,
			"_localDebug", Core.Constants.LocalDebug, "_debugLevelFiles", new TextAsset[0], "_wallShadowMap", shadows);
		return settings;
	}
}
