using UnityEngine;

/// <summary>
/// The shop's prefab (Services._itansShoppePrefab), kept inactive: the player inside with its
/// walk animations and dropped tools, the keeper with its speech bubble, the flight over the world
/// map, the yes/no prompt and the seven parallax layers; each sound a blank clip a second long.
/// </summary>
public static class Shop
{
	public static ItansShoppe Prefab(Builder b)
	{
		var root = b.Obj("ItansShoppe", null, false);
		var player = b.Obj("ItanPlayer", root);
		var itanPlayer = b.Fill(Builder.Add<ItanPlayer>(player, "_packedSprite", Sprite(b, "Sprite", player, "Left", "Right", "Idle", "IdleLeft", "IdleRight", "PickUp"),
			"_fireSword", Sprite(b, "FireSword", player), "_portalWand", Sprite(b, "PortalWand", player), "_iceWand", Sprite(b, "IceWand", player)));
		var itan = b.Obj("Itan", root);
		var bubble = b.Fill(b.Child<SpeechBubble>("SpeechBubble", itan));
		var fly = b.Obj("ItanFlyCutscene", root);
		var layers = new Transform[7];
		for(int i = 0; i < layers.Length; i++)
			layers[i] = b.Obj("Layer" + (i + 1), root).transform;
		Builder.Add<ItansShoppe>(root, "_itanPlayer", itanPlayer,
			"_itanItan", Builder.Add<ItanItan>(itan, "_packedSprite", Sprite(b, "Sprite", itan, "Idle", "Talk"), "_speechBubble", bubble),
			"_flyCutscene", b.Fill(Builder.Add<ItanFlyCutscene>(fly, "_ittleDew", Sprite(b, "IttleDew", fly, "Fly"), "_tippsie", Sprite(b, "Tippsie", fly, "Fly"))),
			"_acceptDecline", b.Obj("AcceptDecline", root), "_layers", layers);
		foreach(var sound in root.GetComponentsInChildren<AudioSource>(true))
			sound.clip = new AudioClip { name = sound.name, length = 1f };
		return root.GetComponent<ItansShoppe>();
	}

	/// <summary>
	/// A shown sprite with looping animations of the given names, 14 frames each (the walk's
	/// footfalls are frames 6 and 13).
	/// </summary>
	static PackedSprite Sprite(Builder b, string name, GameObject parent, params string[] animations)
	{
		var sprite = b.Child<PackedSprite>(name, parent);
		Builder.Add<MeshRenderer>(sprite.gameObject);
		sprite.animations = System.Array.ConvertAll(animations, a => new UVAnimation { name = a, frameCount = 14, loop = true });
		return sprite;
	}
}
