using System.IO;
using System.Reflection;
using Core;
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
		Builder.Set(constants, "_textAssets", new[] { Text("English", Path.Combine(Engine.DataPath, "text", "English.txt")) });
		return constants;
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
