using System.IO;
using System.Reflection;
using Core;
using UnityEngine;

/// <summary>
/// The assets the scenes are handed, made once: the constants with every sub-asset (their values
/// are the field defaults), the text table, the card and gallery items.
/// </summary>
public static class Assets
{
	static Constants constants;
	static GalleryItem[] gallery;
	static CardItem[] cards;

	public static Constants Constants
	{
		get
		{
			if(constants == null)
			{
				constants = ScriptableObject.CreateInstance<Constants>();
				foreach(var field in typeof(Constants).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
					if(typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
						field.SetValue(constants, Create(field.FieldType, field.FieldType.Name));
				Builder.Set(constants, "_textAssets", new[] { Text("English", Path.Combine(Engine.DataPath, "text", "English.txt")) });
			}
			return constants;
		}
	}

	public static GalleryItem[] Gallery
	{
		get
		{
			return gallery ?? (gallery = new[] { Item<GalleryItem>("GalleryForest", "_galleryPic", "forest"), Item<GalleryItem>("GalleryCastle", "_galleryPic", "castle") });
		}
	}

	public static CardItem[] Cards
	{
		get
		{
			return cards ?? (cards = new[] { Item<CardItem>("CardJenny", "_cardPic", "Jenny"), Item<CardItem>("CardTurnip", "_cardPic", "Turnip") });
		}
	}

	static T Item<T>(string name, params object[] fields) where T : ScriptableObject
	{
		var item = (T)Create(typeof(T), name);
		Builder.Set(item, fields);
		return item;
	}

	public static ScriptableObject Create(System.Type type, string name)
	{
		var asset = (ScriptableObject)typeof(ScriptableObject).GetMethod("CreateInstance", new System.Type[0]).MakeGenericMethod(type).Invoke(null, null);
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// A text file as a TextAsset named after the file.
	/// </summary>
	public static TextAsset Text(string name, string path)
	{
		return Engine.CreateTextAsset(name, File.ReadAllText(path));
	}
}
