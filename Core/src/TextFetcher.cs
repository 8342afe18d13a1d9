/*
 * Loads the strings for one language from a text asset, chosen by the language's integer value,
 * and looks them up by id. Each line is split at its first colon into an id and a text, and each
 * '|' becomes a line break. Fetch either fills '%' markers with parameters or picks one of several
 * ids at random. Both Fetch methods load English first if nothing has been loaded yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextFetcher : MonoBehaviour {
	private Dictionary<string, string> texts;
	public Languages Language { get; set; }

	public void Start() {
		Load(Languages.English);
	}

	public void Load(Languages language) {
		Language = language;

		TextAsset file = Core.Constants.TextAssets[(int)language];

		texts = new Dictionary<string, string>();

		string[] lines = file.text.Split('\n');
		string textId;
		string text;
		int colonPosition;

		foreach(string line in lines) {
			// A line is skipped if, after trimming, it starts with '#' or has one character or
			// fewer.
			if(!line.Trim().StartsWith("#") && line.Trim().Length > 1) {
				text = "";

				// Every line that is kept must contain a colon: IndexOf returns -1 otherwise, and
				// Substring(0, -1) throws.
				colonPosition = line.IndexOf(':');
				textId = line.Substring(0, colonPosition).Trim();
				text = line.Substring(colonPosition + 1);
				text = text.TrimStart('\t', ' ');

				// A duplicate id keeps its first definition and only writes a log message.
				if(texts.ContainsKey(textId)) {
					Debug.Log("Language: " + Language + " TextID: " + textId + " - Already exists! Have you defined it twice?");
				}
				else {
					text = text.Replace('|', '\n');
					texts.Add(textId, text);
				}
			}
		}
	}

	#region Fetch

	public string Fetch(string textID, string[] parameters = null) {
		if(texts == null) {
			Start();
		}

		if(texts.ContainsKey(textID)) {
			string text = "";

			if(parameters != null) {
				// Example: "Hi %, you have % coins" with ["Bo","3"] splits into three pieces and
				// becomes "Hi Bo, you have 3 coins". Extra parameters are ignored, and a marker
				// without a parameter is simply dropped.
				string[] splittedText = texts[textID].Split('%');
				int i = 0;

				foreach(string textPiece in splittedText) {
					text += textPiece;

					if(i++ < parameters.Length && i < splittedText.Length) {
						text += parameters[i-1];
					}
				}
			}
			else {
				text = texts[textID];
			}

			return text;
		}
		else {
			Debug.Log("Language: " + Language + " TextID: " + textID + " - Could not be found.");
			// An unknown id is returned as the text itself.
			return textID;
		}
	}

	public string Fetch(string[] textIDs, string[] parameters = null) {
		if(texts == null) {
			Start();
		}

		// Ids are checked only in the editor, where any missing id makes the method return the
		// first id. Elsewhere an unknown pick throws KeyNotFoundException.
		if(Application.isEditor) {
			bool missing = false;
			foreach(string textId in textIDs) {	
				if(!texts.ContainsKey(textId)) {
					Debug.Log("Language: " + Language + " TextID: " + textId + " - Could not be found.");
					missing = true;
				}
			}
			
			if(missing) {
				return textIDs[0];
			}
		}

		return texts[textIDs[Random.Range(0, textIDs.Length)]];
	}

	#endregion
}
