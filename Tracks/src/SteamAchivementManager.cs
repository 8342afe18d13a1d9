/*
 * Holds achievement back ends behind the IAchivementManager and IGotAchivement interfaces.
 * NoOneGotAchivement reports completion at once through the callback. SteamGotAchivement sets
 * achievements through Steamworks and stores the stats, and it logs an error and returns early
 * when the Steam interface is missing or a set fails.
 */
using UnityEngine;

public class SteamAchivementManager : MonoBehaviour, IAchivementManager
{
    public void UnlockAchivement(int id)
    {

    }
}

public class NoOneGotAchivement : IGotAchivement
{
    public void UnlockNew(Achivement achivement, achivementSystemDone callback)
    {
        // The callback runs synchronously, so the caller continues on the same call stack.
        callback();
    }

    public void ReuploadAchivements(System.Collections.Generic.List<Achivement> achivements, achivementSystemDone callback)
    {
        // Done!
        callback();
    }
}


public class PS3GotAchivement : IGotAchivement
{
    public void UnlockNew(Achivement achivement, achivementSystemDone callback)
    {
        throw new System.NotImplementedException();
    }

    public void ReuploadAchivements(System.Collections.Generic.List<Achivement> achivements, achivementSystemDone callback)
    {
        throw new System.NotImplementedException();
    }
}


public class SteamGotAchivement : IGotAchivement
{
    public void UnlockNew(Achivement achivement, achivementSystemDone callback)
    {
        // Without a Steam interface nothing is set; only an error is logged.
        if (Steamworks.SteamInterface == null)
        {
            Debug.LogError("SteamInterface startup failed!");
            return;
        }

        // The achievement's ToString text is the ID passed to SetAchievement.
        if (false == Steamworks.SteamInterface.Stats.SetAchievement(achivement.ToString()))
        {
            Debug.LogError("Could not set achivement " + achivement);
            return;
        }
        Debug.Log("Uploading achivement: " + achivement);
        // StoreStats sends the achievements set so far to Steam.
        Steamworks.SteamInterface.Stats.StoreStats(); 
        return;
    }

    public void ReuploadAchivements(System.Collections.Generic.List<Achivement> achivements, achivementSystemDone callback)
    {
        if (Steamworks.SteamInterface == null)
        {
            Debug.LogError("SteamInterface startup failed!");
            return;
        }

        // The first achievement that fails to set ends the method before StoreStats, so earlier
        // ones in the list are set but not stored by this call.
        foreach (Achivement achivement in achivements)
        {
            if (false == Steamworks.SteamInterface.Stats.SetAchievement(achivement.ToString()))
            {
                Debug.LogError("Could not set achivement " + achivement);
                return;
            }
        }

        Debug.Log("Uploading all achivements");
        Steamworks.SteamInterface.Stats.StoreStats();
        return;
    }
}

public class VitaGotAchivement : IGotAchivement
{
    public void UnlockNew(Achivement achivement, achivementSystemDone callback)
    {

    }

    public void ReuploadAchivements(System.Collections.Generic.List<Achivement> achivements, achivementSystemDone callback)
    {
        throw new System.NotImplementedException();
    }
}

public class WindowsGotAchivement : IGotAchivement
{
    public void UnlockNew(Achivement achivement, achivementSystemDone callback)
    {

    }

    public void ReuploadAchivements(System.Collections.Generic.List<Achivement> achivements, achivementSystemDone callback)
    {
        throw new System.NotImplementedException();
    }
}

public class XboxGotAchivement : IGotAchivement
{
    public void UnlockNew(Achivement achivement, achivementSystemDone callback)
    {
        throw new System.NotImplementedException();
    }

    public void ReuploadAchivements(System.Collections.Generic.List<Achivement> achivements, achivementSystemDone callback)
    {
        throw new System.NotImplementedException();
    }
}
