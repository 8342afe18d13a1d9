using System;
using System.IO;
using Core;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Shared set-up for tests on the engine stand-in: a fresh scene, the data/ folder, and one
    /// Constants asset for the whole run (its statics outlive Engine.Reset).
    /// </summary>
    static class TestBed
    {
        /// <summary>The folder holding data/, found by walking up from the test's base directory.</summary>
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "data"))) return d.FullName;
            throw new DirectoryNotFoundException("No data/ folder above " + AppContext.BaseDirectory);
        }

        /// <summary>
        /// Ends the last test's scene as a scene change does (its roots get OnDestroy, which empties
        /// the UpdateManager), then resets the engine. An update manager
        /// of its own goes with the scene, so that entries left by a scene that a reset forgot are
        /// dropped too.
        /// </summary>
        public static void NewScene()
        {
            new GameObject("Update Manager").AddComponent<UpdateManager>();
            Engine.RegisterScene("Empty", () => { });
            Engine.LoadScene("Empty");
            Engine.Reset();
            Engine.DataPath = Path.Combine(Root, "data");
        }

        static bool constantsReady;

        /// <summary>
        /// Fills Constants' statics once with the start program's own constants asset.
        /// </summary>
        public static void Constants()
        {
            if (constantsReady) return;
            var holder = new GameObject("Constants") { active = false };
            Engine.SetField(holder.AddComponent<ConstantsComponent>(), "_constants", Assets.Constants());
            holder.active = true;
            constantsReady = true;
        }
    }
}
