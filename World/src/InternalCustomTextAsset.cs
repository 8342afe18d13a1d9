/*
 * Holds text, optional bytes and a name, either given directly or copied from a Unity TextAsset.
 * The text-only constructor leaves bytes null, and ToString returns the text.
 */
using UnityEngine;

public class InternalCustomTextAsset
{
	public InternalCustomTextAsset(string text, string name = "customTextAsset")
	{
		this.text = text;
		this.name = name;
	}

	public InternalCustomTextAsset(TextAsset asset)
	{
		this.text = asset.text;
		this.bytes = asset.bytes;
		this.name = asset.name;
	}

	public byte[]	bytes { get; set; }
	public string	text { get; set; }
	public string	name { get; set; }

	public override string ToString()
	{
		return this.text;
	}
}
