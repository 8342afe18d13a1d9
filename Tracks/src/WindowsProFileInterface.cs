/*
 * Reads, writes, deletes and previews XML save files kept in a folder under Unity's persistent
 * data path. Save writes the global profile in one step, then writes the slot profile as a
 * coroutine that yields every 50 written nodes to spread the work over frames. Both writers copy
 * the compiled document's first node as-is, then rebuild its second node two levels deep. Load,
 * LoadGlobal and FastCheck parse a file and pass it to the profile's own Load method. Failures are
 * swallowed and reported through SuccessfulLoad, the check result, or not at all.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;

class WindowsProFileInterface : IProFileInterface
{
    /// <summary>
    /// Recomputed on every access; Save and Load create the folder when it is missing, while Delete
    /// and FastCheck treat a missing folder as "no file".
    /// </summary>
    string savePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "IttleDew");
        }
    }

    public void Start()
    {
        SuccessfulLoad = false;
    }

    public IEnumerator Save(Profile profile, GlobalProfile globalProfile)
    {
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        // The global file is finished before the first yield, so it is written even if the
        // coroutine is not run past its first step.
        SaveGlobal(globalProfile);
        yield return null;
        yield return Saving(profile);
    }

    private void SaveGlobal(GlobalProfile globalProfile)
    {
        globalProfile.CompileXML();
        string TextData = string.Empty;
        StringWriter sw = new StringWriter();
        XmlTextWriter writer = new XmlTextWriter(sw);
        writer.Formatting = Formatting.Indented;

        // Only the first two top-level nodes are written: the first is copied whole, and the
        // second is re-emitted with each child element re-emitted and its grandchildren copied
        // whole.
        XmlNode sub = globalProfile.XML.FirstChild.NextSibling;
        globalProfile.XML.FirstChild.WriteTo(writer);
        // With no second node, TextData stays empty and the file is overwritten with an empty
        // string.
        if (sub != null)
        {
            writer.WriteStartElement(sub.Prefix, sub.LocalName, sub.NamespaceURI);
            foreach (XmlNode node in sub)
            {
                writer.WriteStartElement(node.Prefix, node.LocalName, node.NamespaceURI);

                foreach (XmlNode child in node.ChildNodes)
                {
                    child.WriteTo(writer);
                }
                writer.WriteEndElement();

            }
            writer.WriteEndElement();

            TextData = sw.ToString();

            writer.Flush();
            writer.Close();
        }

        string path = System.IO.Path.Combine(savePath, globalProfile.File);
        File.WriteAllText(path, TextData);
    }

    private IEnumerator Saving(Profile profile)
    {
        yield return null;

        // Yielding the compile result lets the coroutine runner wait on it before the profile's
        // XML is read.
        yield return profile.CompileXML();
        string TextData = string.Empty;
        StringWriter sw = new StringWriter();
        XmlTextWriter writer = new XmlTextWriter(sw);
        writer.Formatting = Formatting.Indented;



        XmlNode sub = profile.XML.FirstChild.NextSibling;
        profile.XML.FirstChild.WriteTo(writer);
        if (sub != null)
        {
            writer.WriteStartElement(sub.Prefix, sub.LocalName, sub.NamespaceURI);
            int loopCounter = 0;
            foreach (XmlNode node in sub)
            {
                writer.WriteStartElement(node.Prefix, node.LocalName, node.NamespaceURI);

                foreach (XmlNode child in node.ChildNodes)
                {
                    child.WriteTo(writer);

                    // The counter runs across all child elements, not per element; for example,
                    // 120 grandchildren cause yields after the 50th and the 100th.
                    if (++loopCounter % 50 == 0)
                    {
                        yield return null;
                    }
                }
                writer.WriteEndElement();
                
            }
            writer.WriteEndElement();

            TextData = sw.ToString();
            
            writer.Flush();
            writer.Close();
        }

        string path = System.IO.Path.Combine(savePath, profile.File);
        File.WriteAllText(path, TextData);
    }

    public bool SuccessfulLoad { get; private set; }

    // the big enchilada - load all the data for the save file
    public IEnumerator Load(Profile profile)
    {
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        yield return null;

        // first we try to load it in
        string path = System.IO.Path.Combine(savePath, profile.File);
        if (File.Exists(path))
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                // A null resolver keeps the parser from fetching any external DTD or entity the
                // file refers to.
                xml.XmlResolver = null;
                xml.Load(path);
                // Any exception from parsing or from profile.Load marks the load as failed. The
                // profile may already hold part of the data by then.
                profile.Load(xml);
                SuccessfulLoad = true;
            }
            catch
            {
                SuccessfulLoad = false;
            }
        }
        else
        {
            SuccessfulLoad = false;
        }
    }

	/// <summary>
	/// Unlike Load, this creates no folder and reports nothing; a missing or unreadable file leaves
	/// globalProfile to whatever its Load had done, if anything.
	/// </summary>
	public void LoadGlobal(GlobalProfile globalProfile)
	{
		string path = System.IO.Path.Combine(savePath, globalProfile.File);
		if (File.Exists(path))
		{
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.XmlResolver = null;
				xml.Load(path);
                globalProfile.Load(xml);
            }
			catch
			{
			}
		}
    }

    /// <summary>
    /// Returns true when there is nothing to delete, and false only when File.Delete throws.
    /// </summary>
    public bool Delete(Profile profile)
    {
        if (!Directory.Exists(savePath))
        {
            return true;
        }

        string path = System.IO.Path.Combine(savePath, profile.File);
        if (File.Exists(path))
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Loads the full slot into the given profile object just to fill a summary for the save-select
    /// screen.
    /// </summary>
    public void FastCheck(Profile profile, out SelectSaveLayer.SaveFileCheck result)
    {
        result = new SelectSaveLayer.SaveFileCheck();
        if (!Directory.Exists(savePath))
        {
        }
        else if (File.Exists(System.IO.Path.Combine(savePath, profile.File)))
        {
            // first we try to load it in
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(System.IO.Path.Combine(savePath, profile.File));
                profile.Load(xml);

                result.Exists = true;
                result.Fire = profile.FireSwordUnlocked.Value;
                result.Portal = profile.PortalWandUnlocked.Value;
                result.Ice = profile.IceWandUnlocked.Value;
                // Every four paper pieces add a heart to the base of one; for example, 8 pieces
                // give 1 + 8 / 4 = 3 hearts.
                result.NumHearts = 1 + (profile.PaperPieces / 4);
                result.Time = profile.SecondsPlayed;
                result.isLoaded = true;
                result.ownedCards = profile.OwnedCards;
                result.HasGallery = profile.UnlockedGallery;

                // Returning here skips the defaults below; ownedCards and HasGallery are set only
                // on this path.
                return;
            }
            catch
            {
            }
        }

        // Reached when the folder or file is missing or loading threw; isLoaded is still set so
        // the check counts as finished.
        result.Exists = false;
        result.Fire = false;
        result.Portal = false;
        result.Ice = false;
        result.NumHearts = 0;
        result.Time = 0f;
        result.isLoaded = true;
    }
}
