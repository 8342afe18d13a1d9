/*
 * Holds persistent progress data (owned cards, achievements, best times, volumes, completion
 * count) and converts it to and from an XmlDocument. CompileXML builds a fresh document under an
 * IttleSave root with GlobalProfile, Cards and Achivements sections. Load reads the same layout
 * back and rejects any document whose Version differs from the current SaveVersion. The
 * constructor stores itself as the static Instance, so the most recently built profile is the one
 * other code reaches. Cards and achievements are added through UnlockCard and UnlockAchivement,
 * which skip duplicates and report new achievements to the IGotAchivement backend.
 */
using UnityEngine;
using System.Xml;
using System.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using Core;
using Random = UnityEngine.Random;


public class GlobalProfile
{
	/// <summary>
	/// Count of distinct owned cards at which the NumberOneFan achievement unlocks.
	/// </summary>
	public const int NUM_CARDS = 26;
	
	public string File { get { return "global.ittlesave"; } }
    public SaveVersion Version { get { return SaveVersion.Version19; } }

	private System.Xml.XmlDocument document;
	private System.Xml.XmlDeclaration declaration;
	
	public System.DateTime DateTime { get; set; }
	public float TotalPlayed { get; private set; }
	public int NumCompletions { get; set; }
	public List<int> OwnedCards { get; private set; }
    public List<Achivement> Achivements
    {
        get;
        private set;
    }

    public IGotAchivement AchivementInterface { get; private set; }

	public bool DisplayTime { get; set; }

	public bool UnlockedGallery { get; set; }

	public float FastestAllItems { get; set; }
	public float FastestFirePortal { get; set; }
	public float FastestFireIce { get; set; }
	public float FastestPortalIce { get; set; }
	public int JennysKilled { get; set; }

    /// <summary>
    /// A time counts as recorded only when it is positive.
    /// </summary>
    public bool HasTimes { get { return FastestAllItems > 0.0f || FastestFirePortal > 0.0f || FastestFireIce > 0.0f || FastestPortalIce > 0.0f; } }

    public Achivement MostRecentUnlockedAchivement { get; private set; }

	public static GlobalProfile Instance { get; private set; }
	
	public void UnlockCard(int card)
	{
		// Duplicates are ignored, so OwnedCards.Count counts distinct cards and the achievement
		// check runs only when a new card is added.
		if (!OwnedCards.Contains(card))
		{
			OwnedCards.Add(card);
			// Uses >= rather than ==, so the check still passes if the count exceeds 26; repeat
			// unlocks are filtered out inside UnlockAchivement.
			if (OwnedCards.Count >= NUM_CARDS)
			{
				UnlockAchivement(Achivement.NumberOneFan);
            }
		}
	}

    public void UnlockAchivement(Achivement achivement)
    {
        // An achievement already in the list is neither logged nor sent to the backend again.
        if (!Achivements.Contains(achivement))
        {
            Debug.Log("Unlocked achivement: " + achivement.ToString());
            Achivements.Add(achivement);
            AchivementInterface.UnlockNew(achivement, SystemAchivementUnlockedCallback);
        }
    }

    void SystemAchivementUnlockedCallback()
    {
        Debug.Log("SystemAchivementUnlockedCallback");
    }
    
    public GlobalProfile()
    {
        // Every construction reassigns Instance, so a second profile replaces the first as the
        // static instance.
        Instance = this;

        OwnedCards = new List<int>();
        Achivements = new List<Achivement>();

        AchivementInterface = new SteamGotAchivement();
    }

    public static ProfileManager ProfileManager
    {
        get;
        private set;
    }

    public static Profile ActiveProfile
    {
        // Reads from Services.ProfileManager, not from the static ProfileManager property declared
        // above.
        get { return Services.ProfileManager.ActiveProfile; }
    }

	public XmlDocument XML
    {
		get
        {
			return document;
		}
	}
	
	public XmlDeclaration XMLDeclaration
    {
		get
        {
			return declaration;
		}
	}
	
	/// <summary>
	/// One fixed culture is used both for writing and for parsing numbers and dates, so the text
	/// reads back the same way it was written.
	/// </summary>
	System.Globalization.CultureInfo saveFileCultureInfo = Core.Utility.Parsing.Culture;
	
	public void CompileXML()
	{
		// Each call discards the previous document and builds a new one from the current property
		// values.
		document = new XmlDocument();
		declaration = document.CreateXmlDeclaration("1.0", null, null);
		document.AppendChild(declaration);
		XmlElement root = document.CreateElement("IttleSave");
		
		XmlElement g = document.CreateElement("GlobalProfile");
		{
			CreateElement(g, "Version", Version.ToString());
			// Saving also sets DateTime to the current time.
			CreateElement(g, "DateTime", (DateTime = System.DateTime.Now).ToString(saveFileCultureInfo));
			CreateElement(g, "NumCompletions", NumCompletions.ToString(saveFileCultureInfo));
			CreateElement(g, "TotalPlayed", TotalPlayed.ToString(saveFileCultureInfo));
			// Volumes live in MusicPlayer and AudioManager statics; they are saved here, and Load
			// writes them back to those statics.
			CreateElement(g, "MusicVolume", MusicPlayer.MusicMultiplier.ToString(saveFileCultureInfo));
			CreateElement(g, "SoundVolume", AudioManager.SoundMultiplier.ToString(saveFileCultureInfo));
			
			CreateElement(g, "DisplayTime", DisplayTime.ToString(saveFileCultureInfo));
			CreateElement(g, "UnlockedGallery", UnlockedGallery.ToString(saveFileCultureInfo));
			CreateElement(g, "FastestAllItems", FastestAllItems.ToString(saveFileCultureInfo));
			CreateElement(g, "FastestFirePortal", FastestFirePortal.ToString(saveFileCultureInfo));
			CreateElement(g, "FastestFireIce", FastestFireIce.ToString(saveFileCultureInfo));
			CreateElement(g, "FastestPortalIce", FastestPortalIce.ToString(saveFileCultureInfo));
			CreateElement(g, "JennysKilled", JennysKilled.ToString(saveFileCultureInfo));

		}
		root.AppendChild(g);
		
		XmlElement cards = document.CreateElement("Cards");
		foreach (int card in OwnedCards)
		{
			CreateElement(cards, "Card", card.ToString(saveFileCultureInfo));
		}
		root.AppendChild(cards);

        XmlElement achivements = document.CreateElement("Achivements");
        // Achievements are stored by enum name, and Load parses them back by name.
        foreach (Achivement achivement in Achivements)
        {
            CreateElement(achivements, "Achivement", achivement.ToString());
        }
        root.AppendChild(achivements);

        // The root is appended after the declaration, so the declaration stays the first child.
        document.AppendChild(root);
    }
    
	private void CreateElement(XmlElement parent, string tag, string value)
	{
		XmlElement element = document.CreateElement(tag);
		element.InnerText = value;
		parent.AppendChild(element);
	}
	
	/// <summary>
	/// Expects the layout that CompileXML writes; if an element is missing, the [0] index yields
	/// null and the InnerText access after it throws.
	/// </summary>
	public void Load(XmlDocument document)
	{
		XmlElement root = document.GetElementsByTagName("IttleSave")[0] as XmlElement;
		XmlElement g = root.GetElementsByTagName("GlobalProfile")[0] as XmlElement;
		// The version name is matched case-insensitively. On a mismatch nothing is loaded and the
		// current values stay, and an unknown name makes Enum.Parse throw.
		if ((SaveVersion)Enum.Parse(typeof(SaveVersion), g.GetElementsByTagName("Version")[0].InnerText, true) != Version)
		{
			Debug.Log("Tried to load old save file format. This isn't allowed during development.");
			return;
		}
		
		DateTime = System.DateTime.Parse(g.GetElementsByTagName("DateTime")[0].InnerText, saveFileCultureInfo);
		NumCompletions = int.Parse(g.GetElementsByTagName("NumCompletions")[0].InnerText, saveFileCultureInfo);
		TotalPlayed = float.Parse(g.GetElementsByTagName("TotalPlayed")[0].InnerText, saveFileCultureInfo);
		MusicPlayer.MusicMultiplier = float.Parse(g.GetElementsByTagName("MusicVolume")[0].InnerText, saveFileCultureInfo);
		AudioManager.SoundMultiplier = float.Parse(g.GetElementsByTagName("SoundVolume")[0].InnerText, saveFileCultureInfo);
		
		// Booleans are parsed without the culture; bool.ToString writes True or False, both of
		// which bool.Parse accepts.
		DisplayTime = bool.Parse(g.GetElementsByTagName("DisplayTime")[0].InnerText);
		UnlockedGallery = bool.Parse(g.GetElementsByTagName("UnlockedGallery")[0].InnerText);
		FastestAllItems = float.Parse(g.GetElementsByTagName("FastestAllItems")[0].InnerText, saveFileCultureInfo);
		FastestFirePortal = float.Parse(g.GetElementsByTagName("FastestFirePortal")[0].InnerText, saveFileCultureInfo);
		FastestFireIce = float.Parse(g.GetElementsByTagName("FastestFireIce")[0].InnerText, saveFileCultureInfo);
		FastestPortalIce = float.Parse(g.GetElementsByTagName("FastestPortalIce")[0].InnerText, saveFileCultureInfo);
		JennysKilled = int.Parse(g.GetElementsByTagName("JennysKilled")[0].InnerText, saveFileCultureInfo);
		
		// Cards are merged into the existing list rather than replacing it, so loading only adds
		// cards and never removes one already owned.
		XmlNodeList cardGroups = root.GetElementsByTagName("Cards");
		foreach (XmlElement cardSet in cardGroups)
		{
			XmlNodeList cards = cardSet.GetElementsByTagName("Card");
			foreach (XmlElement card in cards)
			{
				int index = int.Parse(card.InnerText, saveFileCultureInfo);
				if (!OwnedCards.Contains(index))
				{
					OwnedCards.Add(index);
				}
			}
		}

        XmlNodeList achivementGroups = root.GetElementsByTagName("Achivements");
        foreach (XmlElement achivementSet in achivementGroups)
        {
            XmlNodeList achivements = achivementSet.GetElementsByTagName("Achivement");
            foreach (XmlElement achivement in achivements)
            {
                // This parse is case-sensitive, and an unknown name throws.
                Achivement achiv = (Achivement)Enum.Parse(typeof(Achivement), achivement.InnerText);
                if (!Achivements.Contains(achiv))
                {
                    Achivements.Add(achiv);
                }
            }
        }
        // After loading, the whole list is sent to the backend with an empty callback.
        AchivementInterface.ReuploadAchivements(Achivements, () => { });
    }
}
