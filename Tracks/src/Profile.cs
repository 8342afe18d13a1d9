/*
 * Holds one save slot's game state: counters, Progress flags paired with the play time they were
 * set at, watched cutscenes, lists of room-keyed records for chests, triggers and explored rooms,
 * active warps and per-zone timers. The Set-style methods skip entries that already exist, and
 * while the profile manager reports a save in progress they send new entries to a ProfileBuffer;
 * the static Tick hands that buffer back to the active profile once saving ends and advances play
 * time. CompileXML is a coroutine that builds the save document in stages, and Load reads the same
 * layout back, but only when the stored Version matches. Cards, the gallery flag and achievements
 * are passed through to the GlobalProfile given at construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Core;
using UnityEngine;
using World;
using World.Implementations;
using World.Interfaces;

/// <summary>
/// A collection of saved values for a profile
/// </summary>
public class Profile : World.Interfaces.IProfile {
    /// <summary>
    /// Collects new timers, warps, chests, triggers and rooms added while IsSaving is true, because
    /// CompileXML yields inside foreach loops over these lists and adding to a List during
    /// enumeration makes the enumerator throw; Tick drains it later.
    /// </summary>
    ProfileBuffer buffer = new ProfileBuffer();
    /// <summary>
    /// Keyed by cutscene index, and an index with no entry reads as not watched.
    /// </summary>
    Dictionary<int, Progress> Cutscenes = new Dictionary<int, Progress>();
    /// <summary>
    /// The same culture is used for every number and date written by CompileXML and parsed by Load,
    /// so the text round-trips no matter what culture the game runs under.
    /// </summary>
    CultureInfo saveFileCultureInfo = Core.Utility.Parsing.Culture;

    /// <summary>
    /// The static ProfileManager is reassigned on every construction, and GameObject.Find returns
    /// null when no object named "Profile Manager" exists, which makes the GetComponent call throw.
    /// All Progress properties start as the struct default, with Value false and Seconds 0.
    /// </summary>
    public Profile(int index, GlobalProfile globalProfile) {
        this.globalProfile = globalProfile;
        Number = index;
        ProfileManager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();
        Chests = new List<RoomVariable<bool>>();
        TriggersUnlocked = new List<RoomVariable<int>>();
        RoomsEntered = new List<RoomVariable<bool>>();
        ActiveWarps = new List<int>();
        Timers = new List<Profile.Timer>();

        // Starting values
        CurrentHealth = 4;
        PaperPieces = 0;
    }

    public int Number { get; private set; }

    public string File {
        get {
            // The slot index picks the file, so Number 2 gives "save2.ittlesave".
            return "save" + Number.ToString() + ".ittlesave";
        }
    }

    /// <summary>
    /// The only format Load accepts; a file carrying any other version name is ignored.
    /// </summary>
    public SaveVersion Version {
        get {
            return SaveVersion.Version19;
        }
    }

#region Save file attributes
    public DateTime DateTime { get; set; }

    /// <summary>
    /// Changed only by Tick and Load, and read by the Progress(bool) constructor to timestamp new
    /// events.
    /// </summary>
    public float SecondsPlayed { get; private set; }

    /// <summary>
    /// Timer is a struct, so reading an element yields a copy; SetTimer writes the changed copy
    /// back by index.
    /// </summary>
    public List<Timer> Timers { get; private set; }

    int _paperPieces;
    public int PaperPieces {
        get {
            return _paperPieces;
        }
        // Every assignment of 12 or more calls UnlockAchivement, including the assignment Load
        // makes when it restores a saved count.
        set {
            _paperPieces = value;
            if(_paperPieces >= 12) {
                globalProfile.UnlockAchivement(Achivement.CrayonPumping);
            }
        }
    }
    public int Gold { get; set; }

    public int CurrentHealth { get; set; }

    public ItemSetups FirstSetup { get; set; }

#region Room progression
    /// <summary>
    /// Serialized as zone, floor, room X and Y, and the Point value stored under Tile.
    /// </summary>
    public RoomVariable<Point> CurrentRoom { get; set; }

    public bool LostFireSword { get; set; }
    public bool LostPortalWand { get; set; }
    public bool LostIceWand { get; set; }

    /// <summary>
    /// Each Progress pairs a flag with the play time at which it was recorded, which
    /// LatestBoughtTool compares for the tools.
    /// </summary>
    public Progress EnteredTutorial { get; set; }
    public Progress CompletedTutorial { get; set; }
    public Progress EnteredCastle { get; set; }
    public Progress VisitedItan { get; set; }
    public Progress UsedWarp { get; set; }
    public Progress ClearedFireTemple { get; set; }
    public Progress ClearedPortalTemple { get; set; }
    public Progress ClearedIceTemple { get; set; }
    public Progress ReturnedFromFireTemple { get; set; }
    public Progress ReturnedFromPortalTemple { get; set; }
    public Progress ReturnedFromIceTemple { get; set; }
    public Progress DefeatedCastleBoss { get; set; }
    public Progress GotArtifact { get; set; }
    public Progress CompletedMaster { get; set; }

    /// <summary>
    /// Read from the GlobalProfile rather than from this slot's own data.
    /// </summary>
    public bool UnlockedGallery {
        get {
            return globalProfile.UnlockedGallery;
        }
    }

    public bool IsCutsceneWatched(int index) {
        Progress progress;
        if(Cutscenes.TryGetValue(index, out progress)) {
            // Only the stored flag is returned; the timestamp is ignored.
            return progress.Value;
        }
        return false;
    }

    /// <summary>
    /// Setting false still stores an entry, which CompileXML writes out. The timestamp comes from
    /// the active profile's SecondsPlayed, not from this instance.
    /// </summary>
    public void SetCutsceneWatched(int index, bool value) {
        Cutscenes[index] = new Progress(value);
    }
#endregion
#region Tools
    public Progress FireSwordBought { get; set; }
    public Progress IceWandBought { get; set; }
    public Progress PortalWandBought { get; set; }
    
    public Progress FireSwordUnlocked { get; set; }
    public Progress IceWandUnlocked { get; set; }
    public Progress PortalWandUnlocked { get; set; }

#endregion
#region Gates
    public Progress WesternGateOpen { get; set; }
    public Progress EasternGateOpen { get; set; }
    public Progress SwampGateOpen { get; set; }
#endregion
#endregion

#region Misc

    public int NumMaps { get; set; }
    public int JennysKilled { get; set; }
    
#region Lists
    public List<RoomVariable<bool>> Chests { get; private set; }

    public List<RoomVariable<int>> TriggersUnlocked { get; private set; }

    public List<RoomVariable<bool>> RoomsEntered { get; private set; }

    public List<int> ActiveWarps { get; private set; }

#endregion
#region Helpers

    public List<int> OwnedCards {
        get {
            return globalProfile.OwnedCards;
        }
    }

    public bool AnyWeaponBought {
        get {
            return FireSwordBought.Value || IceWandBought.Value || PortalWandBought.Value;
        }
    }

    public bool AllWeaponsBought {
        get {
            return FireSwordBought.Value && IceWandBought.Value && PortalWandBought.Value;
        }
    }

    /// <summary>
    /// Only IDs above zero count, so a list holding just 0 gives false.
    /// </summary>
    public bool AnyActiveWarp {
        get {
            foreach(int warp in ActiveWarps) {
                if(warp > 0) {
                    return true;
                }
            }
            return false;
        }
    }

    public bool AnyChestOpen {
        get {
            // Any recorded chest counts, whatever its stored value.
            return Chests.Count > 0;
        }
    }

    /// <summary>
    /// Counts unlocked tools, not bought ones, giving a result from 0 to 3.
    /// </summary>
    public int NumWeapons {
        get {
            int weapons = 0;
            if(FireSwordUnlocked.Value) weapons++;
            if(PortalWandUnlocked.Value) weapons++;
            if(IceWandUnlocked.Value) weapons++;
            return weapons;
        }
    }

    /// <summary>
    /// Each tool not yet bought is tested against its own price of 200, 300 or 400 gold. With 250
    /// gold and the fire sword already bought, 250 is below 300 and 400, so the result is false;
    /// with the sword not yet bought, 250 covers the 200 price and the result is true.
    /// </summary>
    public bool MoneyForAnotherWeapon {
        get {
            if((!FireSwordBought.Value && Gold >= 200)
                || (!PortalWandBought.Value && Gold >= 300)
                || (!IceWandBought.Value && Gold >= 400)) {
                return true;
            } else {
                return false;
            }
        }
    }

    /// <summary>
    /// Only the Seconds stamps are compared, and Value is not read. The strict comparison lets an
    /// earlier-checked tool win ties: fire at 100, ice at 250 and portal at 250 give "ICE". A stamp
    /// of 0 never wins, so "NONE" comes back when all three stamps are 0.
    /// </summary>
    public string LatestBoughtTool {
        get {
            float latestTime = 0f;
            string latestTool = "NONE";

            if(FireSwordBought.Seconds > latestTime) {
                latestTime = FireSwordBought.Seconds;
                latestTool = "FIRE";
            }
            if(IceWandBought.Seconds > latestTime) {
                latestTime = IceWandBought.Seconds;
                latestTool = "ICE";
            }
            if(PortalWandBought.Seconds > latestTime) {
                latestTime = PortalWandBought.Seconds;
                latestTool = "PORTAL";
            }

            return latestTool;
        }
    }

#endregion

    public void UnlockCard(int card) {
        globalProfile.UnlockCard(card);
    }

#endregion

#region Single Instance

    /// <summary>
    /// Shared state that outlives this slot; the cards, gallery and achievement members all go
    /// through it.
    /// </summary>
    private GlobalProfile globalProfile;

    /// <summary>
    /// Static, so all Profile instances share the manager found by the most recently constructed
    /// one; IsSaving reads it.
    /// </summary>
    public static ProfileManager ProfileManager { get; private set; }

#endregion

    public static Profile ActiveProfile {
        get {
            return Services.ProfileManager.ActiveProfile;
        }
    }

    /// <summary>
    /// Acts only on the active profile, never on a specific instance. Each call adds
    /// Constants.Elapsed to play time unless the pause menu is showing or the world camera is
    /// detached. It then replays the buffered additions into the profile once no save is running,
    /// so nothing is added while CompileXML is iterating the lists.
    /// </summary>
    public static void Tick() {
        // Keep track of play time
        if(!PauseMenuController.IsShowing && !Services.WorldCamera.IsDetached) { // Play time stays the same while paused or the camera is detached
            Services.ProfileManager.ActiveProfile.SecondsPlayed += Constants.Elapsed;
        }

        // Apply buffer if not saving
        if(!ActiveProfile.IsSaving && !ActiveProfile.buffer.IsEmpty) {
            ActiveProfile.buffer.Append(ActiveProfile);
        }
    }

    public bool IsSaving { get { return ProfileManager.IsSaving; } }

#region XML Utility

    /// <summary>
    /// Rebuilt from scratch by every CompileXML call; XML and XMLDeclaration return whatever the
    /// latest call produced.
    /// </summary>
    XmlDocument document;
    XmlDeclaration declaration;

    public XmlDocument XML {
        get {
            return this.document;
        }
    }

    public XmlDeclaration XMLDeclaration {
        get {
            return this.declaration;
        }
    }

    /// <summary>
    /// Must be iterated to completion, for example as a Unity coroutine. It yields after the
    /// timers, after the Ittle section, after the chests, after the triggers and after the rooms,
    /// and also at every 40th trigger, so 100 triggers add two more yields, at the 40th and the
    /// 80th. The root element is attached to the document only at the end, so until then XML holds
    /// only the declaration.
    /// </summary>
    public IEnumerator CompileXML() {
        document = new XmlDocument();
        // Declares XML 1.0 with no encoding or standalone attribute.
        declaration = document.CreateXmlDeclaration("1.0", null, null);
        document.AppendChild(declaration);

        XmlElement root = document.CreateElement("IttleSave");

        #region Profile attributes
        XmlElement profileRoot = document.CreateElement("Profile");
        CreateElement(profileRoot, "Number", Number.ToString(saveFileCultureInfo));
        // Writes the enum name, which Load parses back case-insensitively.
        CreateElement(profileRoot, "Version", Version.ToString());
        CreateElement(profileRoot, "DateTime", DateTime.ToString(saveFileCultureInfo));
        CreateElement(profileRoot, "SecondsPlayed", SecondsPlayed.ToString(saveFileCultureInfo));
        root.AppendChild(profileRoot);
        #endregion

        #region Timers
        XmlElement timersRoot = document.CreateElement("Timers");
        foreach(Timer timer in Timers) {
            // The zone string becomes the element name, so XmlDocument.CreateElement throws if a
            // zone is not a valid XML name, for example one with a space or a leading digit. Load
            // reads the zone back from the element name.
            CreateElement(timersRoot, timer.Zone, timer.Seconds.ToString(saveFileCultureInfo));
        }
        root.AppendChild(timersRoot);
        #endregion
        // The first pause point; the timer loop above runs to its end before control leaves the
        // coroutine.
        yield return null;

        #region Ittle & Misc
        XmlElement ittleRoot = document.CreateElement("Ittle");
        CreateElement(ittleRoot, "PaperPieces", PaperPieces.ToString(saveFileCultureInfo));
        CreateElement(ittleRoot, "Gold", Gold.ToString(saveFileCultureInfo));
        CreateElement(ittleRoot, "CurrentHealth", CurrentHealth.ToString(saveFileCultureInfo));
        #region Current room
        // Same Zone, Floor, X and Y layout as the list entries below, plus a Tile child; Load
        // reads each of them by tag inside this element.
        XmlElement currentRoom = document.CreateElement("CurrentRoom");
        {
            XmlElement zone = document.CreateElement("Zone");
            zone.InnerText = CurrentRoom.ZoneID.ToString(saveFileCultureInfo);
            currentRoom.AppendChild(zone);
        }
        {
            XmlElement floor = document.CreateElement("Floor");
            floor.InnerText = CurrentRoom.FloorIndex.ToString(saveFileCultureInfo);
            currentRoom.AppendChild(floor);
        }
        {
            XmlElement roomX = document.CreateElement("X");
            roomX.InnerText = CurrentRoom.RoomX.ToString(saveFileCultureInfo);
            currentRoom.AppendChild(roomX);
        }
        {
            XmlElement roomY = document.CreateElement("Y");
            roomY.InnerText = CurrentRoom.RoomY.ToString(saveFileCultureInfo);
            currentRoom.AppendChild(roomY);
        }
        {
            XmlElement tile = document.CreateElement("Tile");
            // Uses Point's own ToString with no culture, matched by Point.Parse in Load.
            tile.InnerText = CurrentRoom.Value.ToString();
            currentRoom.AppendChild(tile);
        }
        ittleRoot.AppendChild(currentRoom);
        #endregion
        #region Misc
        CreateElement(ittleRoot, "JennysKilled", JennysKilled.ToString(saveFileCultureInfo));
        #endregion

        #region Progression
        XmlElement progressionRoot = document.CreateElement("Progression");
        // Each Progress is written as "Value:Seconds", for example "True:42.5", in the save
        // culture, and Progress.Parse splits it on the colon.
        CreateElement(progressionRoot, "EnteredTutorial", EnteredTutorial.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "CompletedTutorial", CompletedTutorial.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "EnteredCastle", EnteredCastle.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "VisitedItan", VisitedItan.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "UsedWarp", UsedWarp.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "ClearedFireTemple", ClearedFireTemple.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "ClearedPortalTemple", ClearedPortalTemple.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "ClearedIceTemple", ClearedIceTemple.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "ReturnedFromFireTemple", ReturnedFromFireTemple.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "ReturnedFromPortalTemple", ReturnedFromPortalTemple.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "ReturnedFromIceTemple", ReturnedFromIceTemple.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "DefeatedCastleBoss", DefeatedCastleBoss.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "GotArtifact", GotArtifact.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "CompletedMaster", CompletedMaster.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "NumMaps", NumMaps.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "WesternGateOpen", WesternGateOpen.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "EasternGateOpen", EasternGateOpen.ToString(saveFileCultureInfo));
        CreateElement(progressionRoot, "SwampGateOpen", SwampGateOpen.ToString(saveFileCultureInfo));
        // Cutscenes are stored as repeated Cut elements whose index attribute holds the dictionary
        // key, in dictionary enumeration order.
        foreach(var pair in Cutscenes) {
            var el = CreateElement(progressionRoot, "Cut", pair.Value.ToString(saveFileCultureInfo));
            el.SetAttribute("index", pair.Key.ToString(saveFileCultureInfo));
        }
        ittleRoot.AppendChild(progressionRoot);
        #endregion

        #region Tools
        XmlElement toolRoot = document.CreateElement("Tools");
        CreateElement(toolRoot, "FireSwordBought", FireSwordBought.ToString(saveFileCultureInfo));
        CreateElement(toolRoot, "IceWandBought", IceWandBought.ToString(saveFileCultureInfo));
        CreateElement(toolRoot, "PortalWandBought", PortalWandBought.ToString(saveFileCultureInfo));
        CreateElement(toolRoot, "FireSwordUnlocked", FireSwordUnlocked.ToString(saveFileCultureInfo));
        CreateElement(toolRoot, "IceWandUnlocked", IceWandUnlocked.ToString(saveFileCultureInfo));
        CreateElement(toolRoot, "PortalWandUnlocked", PortalWandUnlocked.ToString(saveFileCultureInfo));
        // Plain bools, written as "True" or "False" and read back with Boolean.Parse.
        CreateElement(toolRoot, "LostFireSword", LostFireSword.ToString(saveFileCultureInfo));
        CreateElement(toolRoot, "LostPortalWand", LostPortalWand.ToString(saveFileCultureInfo));
        CreateElement(toolRoot, "LostIceWand", LostIceWand.ToString(saveFileCultureInfo));
        ittleRoot.AppendChild(toolRoot);
        #endregion
        root.AppendChild(ittleRoot);
        #endregion
        yield return null;

        #region Chests
        // Only the location is written, because Load recreates every chest with the value true.
        XmlElement chestsRoot = document.CreateElement("Chests");
        foreach(RoomVariable<bool> chestVar in Chests) {
            XmlElement el = document.CreateElement("Open");

            XmlElement zone = document.CreateElement("Zone");
            zone.InnerText = chestVar.ZoneID.ToString(saveFileCultureInfo);
            el.AppendChild(zone);
            XmlElement floor = document.CreateElement("Floor");
            floor.InnerText = chestVar.FloorIndex.ToString(saveFileCultureInfo);
            el.AppendChild(floor);
            XmlElement roomX = document.CreateElement("X");
            roomX.InnerText = chestVar.RoomX.ToString(saveFileCultureInfo);
            el.AppendChild(roomX);
            XmlElement roomY = document.CreateElement("Y");
            roomY.InnerText = chestVar.RoomY.ToString(saveFileCultureInfo);
            el.AppendChild(roomY);

            chestsRoot.AppendChild(el);
        }
        root.AppendChild(chestsRoot);
        #endregion
        yield return null;

        #region Triggers
        XmlElement triggersRoot = document.CreateElement("Triggers");
        int loopCounter = 0;
        foreach(RoomVariable<int> trigger in TriggersUnlocked) {
            loopCounter++;
            // The yield comes before the element is built, so the 40th, 80th and later triggers
            // are written after a pause. TriggersUnlocked must not gain entries during these
            // pauses, which is why new triggers go to the buffer while saving.
            if(loopCounter % 40 == 0) yield return null;

            XmlElement el = document.CreateElement("Unlocked");

            XmlElement zone = document.CreateElement("Zone");
            zone.InnerText = trigger.ZoneID.ToString(saveFileCultureInfo);
            el.AppendChild(zone);
            XmlElement floor = document.CreateElement("Floor");
            floor.InnerText = trigger.FloorIndex.ToString(saveFileCultureInfo);
            el.AppendChild(floor);
            XmlElement roomX = document.CreateElement("X");
            roomX.InnerText = trigger.RoomX.ToString(saveFileCultureInfo);
            el.AppendChild(roomX);
            XmlElement roomY = document.CreateElement("Y");
            roomY.InnerText = trigger.RoomY.ToString(saveFileCultureInfo);
            el.AppendChild(roomY);
            XmlElement tag = document.CreateElement("Tag");
            // The trigger ID is stored under Tag, and a room may hold several Unlocked entries
            // with different tags.
            tag.InnerText = trigger.Value.ToString(saveFileCultureInfo);
            el.AppendChild(tag);

            triggersRoot.AppendChild(el);
        }
        root.AppendChild(triggersRoot);
        #endregion
        yield return null;

        #region RoomsEntered
        XmlElement roomsRoot = document.CreateElement("Rooms");
        foreach(RoomVariable<bool> r in RoomsEntered) {
            XmlElement el = document.CreateElement("Explored");

            XmlElement zone = document.CreateElement("Zone");
            zone.InnerText = r.ZoneID.ToString(saveFileCultureInfo);
            el.AppendChild(zone);
            XmlElement floor = document.CreateElement("Floor");
            floor.InnerText = r.FloorIndex.ToString(saveFileCultureInfo);
            el.AppendChild(floor);
            XmlElement roomX = document.CreateElement("X");
            roomX.InnerText = r.RoomX.ToString(saveFileCultureInfo);
            el.AppendChild(roomX);
            XmlElement roomY = document.CreateElement("Y");
            roomY.InnerText = r.RoomY.ToString(saveFileCultureInfo);
            el.AppendChild(roomY);

            roomsRoot.AppendChild(el);
        }
        root.AppendChild(roomsRoot);
        #endregion
        yield return null;

        #region Warps
        XmlElement warpsRoot = document.CreateElement("Warps");
        foreach(int activeWarpID in ActiveWarps) {
            // Warp IDs use the default int formatting, and Load parses them the same way.
            CreateElement(warpsRoot, "Active", activeWarpID.ToString());
        }
        root.AppendChild(warpsRoot);
        #endregion

        // Attaching the root last makes the whole tree appear in XML at once, after every section
        // is built.
        document.AppendChild(root);
    }

    /// <summary>
    /// Builds on the document field, so it works only after CompileXML has created that field. It
    /// returns the element so callers can add attributes, as the cutscene entries do.
    /// </summary>
    XmlElement CreateElement(XmlElement parent, string tag, string value) {
        XmlElement el = document.CreateElement(tag);
        el.InnerText = value;
        parent.AppendChild(el);
        return el;
    }

    /// <summary>
    /// The parameter hides the document field, so the Xml document built by CompileXML is neither
    /// used nor replaced. GetElementsByTagName searches all descendants, so each lookup is made on
    /// the enclosing section element to avoid picking up the Zone or X of another section. A
    /// missing element makes the [0] index yield null and the following InnerText access throw.
    /// </summary>
    public void Load(XmlDocument document) {
        XmlElement ittleSave = document.GetElementsByTagName("IttleSave")[0] as XmlElement;

        XmlElement profileRoot = ittleSave.GetElementsByTagName("Profile")[0] as XmlElement;
        // Enum.Parse throws on a name that is not a SaveVersion member. On a known but different
        // version the method logs and returns before any field is touched.
        SaveVersion loadedVersion = (SaveVersion) Enum.Parse(typeof(SaveVersion), profileRoot.GetElementsByTagName("Version")[0].InnerText, true);
        if(loadedVersion != Version) {
            Debug.Log("Tried to load old save file format. This isn't allowed during development.");
            return;
        }

        // Overwrites the slot index given to the constructor, so File follows the number stored in
        // the loaded file.
        Number = int.Parse(profileRoot.GetElementsByTagName("Number")[0].InnerText, saveFileCultureInfo);
        DateTime = DateTime.Parse(profileRoot.GetElementsByTagName("DateTime")[0].InnerText, saveFileCultureInfo);
        SecondsPlayed = float.Parse(profileRoot.GetElementsByTagName("SecondsPlayed")[0].InnerText, saveFileCultureInfo);

        XmlElement timersRoot = ittleSave.GetElementsByTagName("Timers")[0] as XmlElement;
        // Each child's tag is the zone name; SetTimer updates a zone already in the list or else
        // adds it, buffering it if a save is running.
        foreach(XmlNode child in timersRoot.ChildNodes) {
            SetTimer(child.Name, float.Parse(child.InnerText, saveFileCultureInfo));
        }

        XmlElement ittleRoot = ittleSave.GetElementsByTagName("Ittle")[0] as XmlElement;
        // Goes through the PaperPieces setter, so loading 12 or more pieces calls the achievement
        // unlock again.
        PaperPieces = int.Parse(ittleRoot.GetElementsByTagName("PaperPieces")[0].InnerText, saveFileCultureInfo);
        Gold = int.Parse(ittleRoot.GetElementsByTagName("Gold")[0].InnerText, saveFileCultureInfo);
        CurrentHealth = int.Parse(ittleRoot.GetElementsByTagName("CurrentHealth")[0].InnerText, saveFileCultureInfo);
        JennysKilled = int.Parse(ittleRoot.GetElementsByTagName("JennysKilled")[0].InnerText, saveFileCultureInfo);

        XmlElement currentRoomEl = ittleRoot.GetElementsByTagName("CurrentRoom")[0] as XmlElement;
        string zone = currentRoomEl.GetElementsByTagName("Zone")[0].InnerText;
        int floor = int.Parse(currentRoomEl.GetElementsByTagName("Floor")[0].InnerText, saveFileCultureInfo);
        int x = int.Parse(currentRoomEl.GetElementsByTagName("X")[0].InnerText, saveFileCultureInfo);
        int y = int.Parse(currentRoomEl.GetElementsByTagName("Y")[0].InnerText, saveFileCultureInfo);
        Point tile = Point.Parse(currentRoomEl.GetElementsByTagName("Tile")[0].InnerText);
        CurrentRoom = new RoomVariable<Point>(zone, floor, x, y, tile);

        XmlElement progressionRoot = ittleRoot.GetElementsByTagName("Progression")[0] as XmlElement;
        EnteredTutorial = Progress.Parse(progressionRoot.GetElementsByTagName("EnteredTutorial")[0].InnerText, saveFileCultureInfo);
        CompletedTutorial = Progress.Parse(progressionRoot.GetElementsByTagName("CompletedTutorial")[0].InnerText, saveFileCultureInfo);
        EnteredCastle = Progress.Parse(progressionRoot.GetElementsByTagName("EnteredCastle")[0].InnerText, saveFileCultureInfo);
        VisitedItan = Progress.Parse(progressionRoot.GetElementsByTagName("VisitedItan")[0].InnerText, saveFileCultureInfo);
        UsedWarp = Progress.Parse(progressionRoot.GetElementsByTagName("UsedWarp")[0].InnerText, saveFileCultureInfo);
        ClearedFireTemple = Progress.Parse(progressionRoot.GetElementsByTagName("ClearedFireTemple")[0].InnerText, saveFileCultureInfo);
        ClearedPortalTemple = Progress.Parse(progressionRoot.GetElementsByTagName("ClearedPortalTemple")[0].InnerText, saveFileCultureInfo);
        ClearedIceTemple = Progress.Parse(progressionRoot.GetElementsByTagName("ClearedIceTemple")[0].InnerText, saveFileCultureInfo);
        ReturnedFromFireTemple = Progress.Parse(progressionRoot.GetElementsByTagName("ReturnedFromFireTemple")[0].InnerText, saveFileCultureInfo);
        ReturnedFromPortalTemple = Progress.Parse(progressionRoot.GetElementsByTagName("ReturnedFromPortalTemple")[0].InnerText, saveFileCultureInfo);
        ReturnedFromIceTemple = Progress.Parse(progressionRoot.GetElementsByTagName("ReturnedFromIceTemple")[0].InnerText, saveFileCultureInfo);
        DefeatedCastleBoss = Progress.Parse(progressionRoot.GetElementsByTagName("DefeatedCastleBoss")[0].InnerText, saveFileCultureInfo);
        GotArtifact = Progress.Parse(progressionRoot.GetElementsByTagName("GotArtifact")[0].InnerText, saveFileCultureInfo);
        CompletedMaster = Progress.Parse(progressionRoot.GetElementsByTagName("CompletedMaster")[0].InnerText, saveFileCultureInfo);
        WesternGateOpen = Progress.Parse(progressionRoot.GetElementsByTagName("WesternGateOpen")[0].InnerText, saveFileCultureInfo);
        EasternGateOpen = Progress.Parse(progressionRoot.GetElementsByTagName("EasternGateOpen")[0].InnerText, saveFileCultureInfo);
        SwampGateOpen = Progress.Parse(progressionRoot.GetElementsByTagName("SwampGateOpen")[0].InnerText, saveFileCultureInfo);

        NumMaps = int.Parse(progressionRoot.GetElementsByTagName("NumMaps")[0].InnerText, saveFileCultureInfo);

        XmlNodeList cutscenes = progressionRoot.GetElementsByTagName("Cut");
        // Cleared first, so only the loaded cutscenes remain; a repeated index keeps the last
        // value read.
        Cutscenes.Clear();
        foreach(XmlElement cut in cutscenes) {
            var index = int.Parse(cut.GetAttribute("index"), saveFileCultureInfo);
            Cutscenes[index] = Progress.Parse(cut.InnerText, saveFileCultureInfo);
        }

        XmlElement toolRoot = ittleRoot.GetElementsByTagName("Tools")[0] as XmlElement;
        FireSwordBought = Progress.Parse(toolRoot.GetElementsByTagName("FireSwordBought")[0].InnerText, saveFileCultureInfo);
        IceWandBought = Progress.Parse(toolRoot.GetElementsByTagName("IceWandBought")[0].InnerText, saveFileCultureInfo);
        PortalWandBought = Progress.Parse(toolRoot.GetElementsByTagName("PortalWandBought")[0].InnerText, saveFileCultureInfo);

        FireSwordUnlocked = Progress.Parse(toolRoot.GetElementsByTagName("FireSwordUnlocked")[0].InnerText, saveFileCultureInfo);
        IceWandUnlocked = Progress.Parse(toolRoot.GetElementsByTagName("IceWandUnlocked")[0].InnerText, saveFileCultureInfo);
        PortalWandUnlocked = Progress.Parse(toolRoot.GetElementsByTagName("PortalWandUnlocked")[0].InnerText, saveFileCultureInfo);

        LostFireSword = Boolean.Parse(toolRoot.GetElementsByTagName("LostFireSword")[0].InnerText);
        LostPortalWand = Boolean.Parse(toolRoot.GetElementsByTagName("LostPortalWand")[0].InnerText);
        LostIceWand = Boolean.Parse(toolRoot.GetElementsByTagName("LostIceWand")[0].InnerText);

        // Chests, triggers, rooms and warps are added directly, skipping the duplicate checks and
        // the save buffer; anything already in these lists stays beside the loaded entries.
        XmlElement chestRoot = ittleSave.GetElementsByTagName("Chests")[0] as XmlElement;
        XmlNodeList chests = chestRoot.GetElementsByTagName("Open");
        foreach(XmlElement c in chests) {
            string cZone = c.GetElementsByTagName("Zone")[0].InnerText;
            int cFloor = int.Parse(c.GetElementsByTagName("Floor")[0].InnerText, saveFileCultureInfo);
            int cRoomX = int.Parse(c.GetElementsByTagName("X")[0].InnerText, saveFileCultureInfo);
            int cRoomY = int.Parse(c.GetElementsByTagName("Y")[0].InnerText, saveFileCultureInfo);
            // Every loaded chest gets the value true, matching what OpenChest stores.
            Chests.Add(new RoomVariable<bool>(cZone, cFloor, cRoomX, cRoomY, true));
        }

        XmlElement triggerRoot = ittleSave.GetElementsByTagName("Triggers")[0] as XmlElement;
        XmlNodeList triggers = triggerRoot.GetElementsByTagName("Unlocked");
        foreach(XmlElement t in triggers) {
            string cZone = t.GetElementsByTagName("Zone")[0].InnerText;
            int cFloor = int.Parse(t.GetElementsByTagName("Floor")[0].InnerText, saveFileCultureInfo);
            int cRoomX = int.Parse(t.GetElementsByTagName("X")[0].InnerText, saveFileCultureInfo);
            int cRoomY = int.Parse(t.GetElementsByTagName("Y")[0].InnerText, saveFileCultureInfo);
            int cTag = int.Parse(t.GetElementsByTagName("Tag")[0].InnerText, saveFileCultureInfo);
            TriggersUnlocked.Add(new RoomVariable<int>(cZone, cFloor, cRoomX, cRoomY, cTag));
        }
        
        XmlElement roomRoot = ittleSave.GetElementsByTagName("Rooms")[0] as XmlElement;
        XmlNodeList rooms = roomRoot.GetElementsByTagName("Explored");
        foreach(XmlElement e in rooms) {
            string cZone = e.GetElementsByTagName("Zone")[0].InnerText;
            int cFloor = int.Parse(e.GetElementsByTagName("Floor")[0].InnerText, saveFileCultureInfo);
            int cX = int.Parse(e.GetElementsByTagName("X")[0].InnerText, saveFileCultureInfo);
            int cY = int.Parse(e.GetElementsByTagName("Y")[0].InnerText, saveFileCultureInfo);
            RoomsEntered.Add(new RoomVariable<bool>(cZone, cFloor, cX, cY, true));
        }

        XmlElement warpsRoot = ittleSave.GetElementsByTagName("Warps")[0] as XmlElement;
        XmlNodeList actives = warpsRoot.GetElementsByTagName("Active");
        foreach(XmlElement e in actives) {
            ActiveWarps.Add(int.Parse(e.InnerText));
        }
    }
#endregion

#region SetValues

    /// <summary>
    /// A zone already in the list is updated in place even during a save; only a zone not in the
    /// list goes to the buffer while IsSaving is true. The copy, change and write-back steps are
    /// needed because Timer is a struct.
    /// </summary>
    public void SetTimer(string zone, float seconds) {
        for(int i = 0; i < Timers.Count; i++) {
            if(Timers[i].Zone == zone) {
                Timer newTimer = Timers[i];
                newTimer.Seconds = seconds;
                Timers[i] = newTimer;
                return;
            }
        }
        if(IsSaving) {
            buffer.AddTimer(new Timer(zone, seconds));
        } else {
            Timers.Add(new Timer(zone, seconds));
        }
    }

    /// <summary>
    /// Adds to an existing zone's time, so 10 seconds plus 5 stores 15; a zone not in the list
    /// starts at secondsToAdd.
    /// </summary>
    public void AddTimer(string zone, float secondsToAdd) {
        for(int i = 0; i < Timers.Count; i++) {
            if(Timers[i].Zone == zone) {
                SetTimer(zone, Timers[i].Seconds + secondsToAdd);
                return;
            }
        }
        SetTimer(zone, secondsToAdd);
    }

    public void ActivateWarp(int warpID) {
        // The duplicate check looks only at ActiveWarps, not at IDs waiting in the buffer.
        foreach(int w in ActiveWarps) {
            if(w == warpID) {
                return;
            }
        }
        if(IsSaving) {
            buffer.AddWarp(warpID);
        } else {
            ActiveWarps.Add(warpID);
        }
    }

    public void OpenChest(string zone, int floor, int x, int y) {
        for(int i = 0; i < Chests.Count; i++) {
            // The false value only fills the probe RoomVariable that SameRoom compares against;
            // what gets stored always carries true.
            if(Chests[i].SameRoom(new RoomVariable<bool>(zone, floor, x, y, false))) {
                return;
            }
        }
        if(IsSaving) {
            buffer.AddChest(new RoomVariable<bool>(zone, floor, x, y, true));
        } else {
            Chests.Add(new RoomVariable<bool>(zone, floor, x, y, true));
        }
    }

    /// <summary>
    /// A room can span several screen-sized cells, and each cell is recorded as its own chest
    /// entry. Room data twice NumTilesInRoomX wide and one NumTilesInRoomY high marks the cells at
    /// (X, Y) and (X+1, Y). Integer division drops any partial cell.
    /// </summary>
    public void OpenChestInCurrentRoom() {
        for(int i = 0; i < Services.World.ActiveRoomID.Data.Width / Constants.NumTilesInRoomX; i++) {
            for(int j = 0; j < Services.World.ActiveRoomID.Data.Height / Constants.NumTilesInRoomY; j++) {
                this.OpenChest(Services.World.ActiveZone.Name, Services.World.ActiveFloor.Index, Services.World.ActiveRoomID.Data.Index.X + i, Services.World.ActiveRoomID.Data.Index.Y + j);
            }
        }
    }

    /// <summary>
    /// Records the trigger against the room's top-left cell only, which IsTriggerUnlocked(int,
    /// IRoomID) looks up the same way.
    /// </summary>
    public void UnlockTriggerInCurrentRoom(int triggerID) {
        this.UnlockTriggerInRoom(Services.World.ActiveZone.Name, Services.World.ActiveFloor.Index, Services.World.ActiveRoomID.Data.Index.X, Services.World.ActiveRoomID.Data.Index.Y, triggerID);
    }

    /// <summary>
    /// An entry counts as a duplicate only when both the room and the trigger ID match, so one room
    /// can hold many unlocked triggers.
    /// </summary>
    public void UnlockTriggerInRoom(string zoneName, int floorIndex, int roomX, int roomY, int triggerID) {
        for(int i = 0; i < TriggersUnlocked.Count; i++) {
            if(TriggersUnlocked[i].SameRoom(new RoomVariable<int>(zoneName, floorIndex, roomX, roomY, 0))) {
                if(TriggersUnlocked[i].Value == triggerID) {
                    return;
                }
            }
        }
        if(IsSaving) {
            buffer.AddTrigger(new RoomVariable<int>(zoneName, floorIndex, roomX, roomY, triggerID));
        } else {
            TriggersUnlocked.Add(new RoomVariable<int>(zoneName, floorIndex, roomX, roomY, triggerID));
        }
    }

    public void ExploreRoomPart(string zone, int floor, int x, int y) {
        foreach(RoomVariable<bool> r in RoomsEntered) {
            if(r.SameRoom(new RoomVariable<bool>(zone, floor, x, y, false))) {
                return;
            }
        }
        if(IsSaving) {
            buffer.AddRooms(new RoomVariable<bool>(zone, floor, x, y, true));
        } else {
            RoomsEntered.Add(new RoomVariable<bool>(zone, floor, x, y, true));
        }
    }

    /// <summary>
    /// A match needs the zone name, the floor index and the room index all to be equal.
    /// </summary>
    bool IsRoom(RoomSetupData roomData, string zone, int floor, int x, int y) {
        return roomData.Floor.Zone.Name == zone && roomData.Floor.Index == floor && roomData.Index == new Core.Point(x, y);
    }

    /// <summary>
    /// At most one branch of the chain runs, so a room sets at most one of these flags or
    /// achievements. Each Progress(true) is stamped with the active profile's play time. The cells
    /// are then recorded as in OpenChestInCurrentRoom: a room three cells wide and two high makes
    /// six ExploreRoomPart calls.
    /// </summary>
    public void ExploreRoom(RoomSetupData roomData) {
        if(IsRoom(roomData, "MASTER", 1, 3, 3)) {
            globalProfile.UnlockAchivement(Achivement.MyBrainIsLarge);
            CompletedMaster = new Progress(true);
        } else if(IsRoom(roomData, "FIRE", 0, 3, 5)) {
            ClearedFireTemple = new Progress(true);
        } else if(IsRoom(roomData, "ICE", 1, 3, 6)) {
            ClearedIceTemple = new Progress(true);
        } else if(IsRoom(roomData, "PORTAL", 1, 3, 5)) {
            ClearedPortalTemple = new Progress(true);
        } else if(IsRoom(roomData, "FIRE", 1, 4, 2) || IsRoom(roomData, "ICE", 1, 4, 2) || IsRoom(roomData, "PORTAL", 0, 4, 3)) {
            globalProfile.UnlockAchivement(Achivement.TheHardWay);
        }

        string zone = roomData.Floor.Zone.Name;
        int floor = roomData.Floor.Index;
        int roomsWidth = roomData.Width / Constants.NumTilesInRoomX;
        int roomsHeight = roomData.Height / Constants.NumTilesInRoomY;
        for(int x = roomData.Index.X; x < roomData.Index.X + roomsWidth; x++) {
            for(int y = roomData.Index.Y; y < roomData.Index.Y + roomsHeight; y++) {
                ExploreRoomPart(zone, floor, x, y);
            }
        }
    }

    /// <summary>
    /// The as cast yields null when Services.World is not the concrete World class, and the Zones
    /// access then throws. Each room with Fill above zero goes through ExploreRoom, so its
    /// special-room flags apply as well.
    /// </summary>
    public void ExploreFillRooms() {
        foreach(Zone zone in (Services.World as World.Implementations.World).Zones) {
            foreach(Floor floor in zone.Floors) {
                foreach(World.Implementations.Room room in floor.Rooms) {
                    if(room != null && room.Data != null && room.Data.Fill > 0) {
                        ExploreRoom(room.Data);
                    }
                }
            }
        }

    }
#endregion

#region GetValues
    /// <summary>
    /// Both overloads reduce to the string version, which checks the chest list by location alone.
    /// </summary>
    public bool IsChestOpen(IRoom room) {
        return IsChestOpen(room.RoomID.Data.Floor.Zone.Name, room.RoomID.Data.Floor.Index, room.RoomID.Data.Index);
    }

    public bool IsChestOpen(RoomVariable<bool> room) {
        return IsChestOpen(room.ZoneID, room.FloorIndex, new Core.Point(room.RoomX, room.RoomY));
    }

    public bool IsChestOpen(string zoneName, int floorIndex, Core.Point roomIndex) {
        foreach(RoomVariable<bool> chest in Chests) {
            if(chest.SameRoom(new RoomVariable<bool>(zoneName, floorIndex, roomIndex.X, roomIndex.Y, false))) {
                return true;
            }
        }
        return false;
    }

    public bool IsTriggerUnlocked(int triggerID, string zoneName, int floorIndex, int roomX, int roomY) {
        foreach(RoomVariable<int> trigger in TriggersUnlocked) {
            // SameRoom decides the location; the trigger ID must then match Value as well.
            if(trigger.SameRoom(new RoomVariable<int>(zoneName, floorIndex, roomX, roomY, triggerID))) {
                if(trigger.Value == triggerID) {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsTriggerUnlocked(int triggerGroup, IRoomID roomID) {
        // The triggerGroup argument is passed on as the trigger ID, and the room is identified by
        // its top-left cell index.
        return IsTriggerUnlocked(triggerGroup, roomID.Data.Floor.Zone.Name, roomID.Data.Floor.Index, roomID.Data.Index.X, roomID.Data.Index.Y);
    }

    public bool IsWarpActive(int warpID) {
        foreach(int id in ActiveWarps) {
            if(id == warpID) {
                return true;
            }
        }
        return false;
    }

    public bool IsRoomExplored(string zone, int floor, int x, int y) {
        foreach(RoomVariable<bool> room in RoomsEntered) {
            // Compares the four location fields directly rather than through SameRoom.
            if(room.ZoneID == zone && room.FloorIndex == floor && room.RoomX == x && room.RoomY == y) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a new list on every call, so adding to or removing from it leaves TriggersUnlocked
    /// unchanged.
    /// </summary>
    public List<ITriggerUnlocked> CreateListOfUnlockedTriggers() {
        List<ITriggerUnlocked> unlocked = new List<ITriggerUnlocked>();
        foreach(RoomVariable<int> triggerRoom in TriggersUnlocked) {
            unlocked.Add(new TriggerUnlocked(triggerRoom));
        }
        return unlocked;
    }
#endregion

#region Misc Structs

    /// <summary>
    /// A struct for timers based in a zone.
    /// </summary>
    public struct Timer {
        /// <summary>
        /// The zone the timer is based in.
        /// </summary>
        public string Zone;

        /// <summary>
        /// How many seconds the timer holds.
        /// </summary>
        public float Seconds;

        /// <summary>
        /// Creates a new timer based in a zone.
        /// </summary>
        /// <param name="zone">The zone to base the timer in.</param>
        /// <param name="seconds">How many seconds the timer holds.</param>
        public Timer(string zone, float seconds) {
            Zone = zone;
            Seconds = seconds;
        }
    }

    /// <summary>
    /// A flag paired with the seconds of play time at which it was recorded; the default value is
    /// false at 0 seconds.
    /// </summary>
    public struct Progress {
        public bool Value;
        public float Seconds;

        /// <summary>
        /// Needs an active profile to exist, and it stamps that profile's play time even when the
        /// Progress is stored on another Profile instance.
        /// </summary>
        public Progress(bool value) {
            this.Value = value;
            this.Seconds = Services.ProfileManager.ActiveProfile.SecondsPlayed;
        }

        public Progress(bool value, float seconds) {
            this.Value = value;
            this.Seconds = seconds;
        }

        /// <summary>
        /// The value true at 12.5 seconds becomes "True:12.5" when the culture's decimal separator
        /// is a period.
        /// </summary>
        public string ToString(CultureInfo cultureInfo) {
            return string.Format(cultureInfo, "{0}:{1}", Value, Seconds);
        }

        /// <summary>
        /// Text without a colon leaves parts with one element, so parts[1] throws; any text after a
        /// second colon is ignored.
        /// </summary>
        public static Progress Parse(string text, CultureInfo cultureInfo) {
            var parts = text.Split(':');
            return new Progress(bool.Parse(parts[0]), float.Parse(parts[1], cultureInfo));
        }
    }

    public enum ItemSetups {
        FirePortal,
        FireIce,
        PortalIce,
        FirePortalIce,
    }

#endregion

}
