using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using Core.ConstantTypes;
using UnityEngine;

/// <summary>
/// The assets the scenes are handed: the constants with every sub-asset (their values
/// are the field defaults) with the text table, the card and gallery items, the text files.
/// </summary>
public static class Assets
{
	public static Constants Constants()
	{
		var constants = ScriptableObject.CreateInstance<Constants>();
		foreach(var field in typeof(Constants).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			if(typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
				field.SetValue(constants, Create(field.FieldType, field.FieldType.Name));
		// The player steps off a stair one tile below it, not onto it (the asset's defaults are zero).
		Builder.Set(Builder.Get(constants, "_stair"), "_stairUpExitOffset", new Vector2(0f, 1f), "_stairDownExitOffset", new Vector2(0f, 1f));
		// The player's asset: three hearts of four quarters, the feet at the body collider's centre; so
		// the pancake's, which walks whole tiles and so keeps its body on one tile.
		Builder.Set(Builder.Get(constants, "_player"), "_startingHealth", 12, "_feetOffset", new Vector2(0.375f, 0.25f));
		Builder.Set(Builder.Get(constants, "_pancake"), "_feetOffset", new Vector2(0.375f, 0.25f));
		Builder.Set(constants, "_textAssets", new[] { Text("English", Path.Combine(Engine.DataPath, "text", "English.txt")) });
		Builder.Set(Builder.Get(constants, "_compositions"), "_tracks", TrackNames.Select(Track).ToArray());
		Builder.Set(Builder.Get(constants, "_player"), "_moveSpeed", 5f);
		Builder.Set(Builder.Get(constants, "_mechaItan"), "_phaseHealths", new[] { 2, 2, 2, 2, 2, 2, 2 });
		// The bosses' health: the jumping one's above his phases' thresholds (10, 5), the turnip's three.
		Builder.Set(Builder.Get(constants, "_fishbunjin"), "_startingHealth", 12);
		Builder.Set(Builder.Get(constants, "_theLichousTurnip"), "_startingHealth", 3);
		// The shots' assets: the wands' fly at 10 tiles a second, the others at 4, short of the player's
		// pace; each lives for a room's width.
		foreach(var (shot, speed) in new[] { "_iceBullet", "_teleportWandBullet" }.Select(s => (s, 10f)).Concat(new[] { "_thorn", "_laser", "_axe", "_magmaBall", "_magicOrbBullet", "_theLichousFireBall", "_theLichousMagicBall", "_deerJennyMagicBall", "_fishbunjinDumbbell" }.Select(s => (s, 4f))))
			Builder.Set(Builder.Get(constants, shot), "_speed", speed, "_liveTime", 17f / speed);
		return constants;
	}

	/// <summary>
	/// The music and ambience the MusicPlayer names; each a blank clip a minute long.
	/// </summary>
	static readonly string[] TrackNames = { "Itan Ambiance", "Itan", "Beach Ambiance", "Field Ambiance", "Overworld Main",
		"Overworld Forest", "Overworld Mountain", "Swamp Ambiance", "Overworld Swamp", "Castle Ambiance", "Castle Top Ambiance",
		"Castle", "Temple Ambiance", "Ice Tomb", "Ice Tomb 2", "Volcano Ambiance", "Volcano", "Forest Ambiance", "Forest",
		"Cave Ambiance", "Tutorial", "Ice Boss", "Fire Boss", "Portal Boss", "Final Boss", "Master Boss", "Master Cave" };

	static Compositions.MusicMapEntry Track(string name)
	{
		return new Compositions.MusicMapEntry { Name = name, Clip = new AudioClip { name = name, length = 60f } };
	}

	/// <summary>
	/// The sprite ids the code asks AnimationManager for besides the room objects' class names;
	/// every sprite holds all animations named in data/animations.txt, one frame each but four for
	/// the "Eat" ones (the pancake eats a bomb on frame 2), the cactus's "Walk" (it jumps on frame 2)
	/// and the knights' "Attack" ones (the yellow one throws its axe three quarters in).
	/// </summary>
	static readonly string[] SpriteIds = { "Blocks", "Bomb", "Chest", "Coin", "CoinCoin", "CoinNumber", "CoinPaper", "Crystal",
		"FireBasin", "Gate", "HealthHeart", "HealthPaper", "Heart", "IceMirror", "ShadowBlob", "Sign", "TeleportTarget",
		"TeleportTargetFlatGlow", "Torch", "Track", "TriggerPad", "Door", "Warp", "Player", "Titan", "JennyRichBlue", "JennyRichGreen", "JennyRichYellow" };

	public static AnimationMap Animations(Builder b, IEnumerable<string> objectTypes)
	{
		var names = File.ReadAllText(Path.Combine(Engine.DataPath, "animations.txt")).Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
		var map = (AnimationMap)Create(typeof(AnimationMap), "AnimationMap");
		var entries = SpriteIds.Concat(objectTypes).Distinct().Select(id => new object[] { "_id", id, "_sprite", Builder.Add<PackedSprite>(Builder.Add<MeshRenderer>(b.Obj(id, null, false)).gameObject,
			"animations", names.Select(n => new UVAnimation { name = n, frameCount = n.StartsWith("Eat") || id == "Cactus" && n == "Walk" || id.StartsWith("JennyRich") && n.StartsWith("Attack") ? 4 : 1 }).ToArray()) });
		var tilesets = Enumerable.Range(0, 16).Select(i => new object[] { "_tilesetName", "Tileset" + i, "_entries", Table("AnimationMap+TableEntry") });
		Builder.Set(map, "_entries", Table("AnimationMap+TableEntry", entries.ToArray()), "_tileSets", Table("AnimationMap+Tileset", tilesets.ToArray()));
		return map;
	}

	/// <summary>
	/// The particle effects by the names the code creates, each an emitter.
	/// </summary>
	public static ParticleSystemMap Particles(Builder b)
	{
		var names = new[] { "BlockSpark", "BossConfetti", "EnemyDespawn", "EnemyFlySmoke", "EnemyMelt", "Explosion", "IceBreakSmall", "IceMirror",
			"ItanFlyCutsceneEject", "ItanFlyCutsceneLandForest", "ItanFlyCutsceneLandTemple", "ItanFlyCutsceneLandVolcano", "Torch", "Vapor",
			"TeleportTargetFrozen", "TeleportTargetGlow", "TeleportTargetTeleport", "TitanFallImpact", "PushBlockDustHorizontal", "PushBlockDustVertical" };
		var map = (ParticleSystemMap)Create(typeof(ParticleSystemMap), "ParticleSystemMap");
		Builder.Set(map, "_entries", Table("ParticleSystemMap+TableEntry", names.Select(n => new object[] { "_id", n, "_poolSize", 1,
			"_sprite", Builder.Add<ParticleEmitter>(b.Obj(n, null, false)).transform }).ToArray()));
		return map;
	}

	/// <summary>
	/// An array of a serialized row class, each row given as field name, value pairs.
	/// </summary>
	static System.Array Table(string type, params object[][] rows)
	{
		var t = Builder.Type(type);
		var array = System.Array.CreateInstance(t, rows.Length);
		for(int i = 0; i < rows.Length; i++)
		{
			var row = System.Activator.CreateInstance(t, true);
			Builder.Set(row, rows[i]);
			array.SetValue(row, i);
		}
		return array;
	}

	public static GalleryItem[] Gallery()
	{
		return new[] { Item<GalleryItem>("GalleryForest", "_galleryPic", "forest"), Item<GalleryItem>("GalleryCastle", "_galleryPic", "castle") };
	}

	public static CardItem[] Cards()
	{
		return new[] { Item<CardItem>("CardJenny", "_cardPic", "Jenny"), Item<CardItem>("CardTurnip", "_cardPic", "Turnip") };
	}

	static T Item<T>(string name, params object[] fields) where T : ScriptableObject
	{
		var item = (T)Create(typeof(T), name);
		Builder.Set(item, fields);
		return item;
	}

	public static ScriptableObject Create(System.Type type, string name)
	{
		var asset = ScriptableObject.CreateInstance(type);
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// A text file as a TextAsset named after the file.
	/// </summary>
	public static TextAsset Text(string name, string path)
	{
		var asset = new TextAsset();
		asset.name = name;
		Builder.Set(asset, "content", File.ReadAllText(path));
		return asset;
	}
}
