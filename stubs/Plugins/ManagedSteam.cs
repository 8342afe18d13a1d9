// Stands in for the platform SDK: the ManagedSteam wrapper of the Steamworks API and its Unity
// bootstrap holder `Steamworks.SteamInterface`. It is present, keeps the achievements it is told to
// set and says so on standard error; the overlay callback never fires.
using System;
using System.Collections.Generic;

namespace ManagedSteam
{
    public class Steam
    {
        public Friends Friends { get; } = new Friends();
        public Stats Stats { get; } = new Stats();
    }

    public class Friends
    {
        /// <summary>No overlay exists headless, so this never fires.</summary>
        public event Action<CallbackStructures.GameOverlayActivated> GameOverlayActivated;
    }

    public class Stats
    {
        /// <summary>The achievements set so far.</summary>
        public readonly HashSet<string> Achievements = new HashSet<string>();

        public bool SetAchievement(string name)
        {
            Achievements.Add(name);
            Console.Error.WriteLine("Steam: achievement set: " + name);
            return true;
        }

        public bool StoreStats()
        {
            Console.Error.WriteLine("Steam: stats stored (" + Achievements.Count + " achievements)");
            return true;
        }
    }

    namespace CallbackStructures
    {
        public struct GameOverlayActivated
        {
            public bool Active { get; private set; }
        }
    }
}

public static class Steamworks
{
    public static ManagedSteam.Steam SteamInterface = new ManagedSteam.Steam();
}
