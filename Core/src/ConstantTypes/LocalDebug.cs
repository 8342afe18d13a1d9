/*
 * Keeps editor debug switches (debug world, tool unlock, debug save, fresh save file, starting
 * gold, cutscene skipping) and stores them in a small binary file in the working directory.
 * OnEnable loads that file only when running in the editor outside the web player; otherwise every
 * switch starts false. Each setter that changes a value writes the whole set back at once, so
 * after any change made through a setter the file matches the current state.
 */
using UnityEngine;
using System;
using System.IO;

namespace Core.ConstantTypes
{
    public class LocalDebug : ScriptableObject
    {
        const string FileName = "LocalDebugData";
        /// <summary>
        /// The version is written first in the file, and Load discards any file whose version
        /// differs, so bump it whenever fields are added, removed or reordered.
        /// </summary>
        const int Version = 6;
        bool debugWorld = false;
        bool unlockTools = false;
        bool useDebugSave = false;
        bool alwaysNewSaveFile = false;
        bool startWith900Gold = false;
        bool ignoreCutscenes = false;
        void OnEnable()
        {
            if (Application.isEditor && !Application.isWebPlayer)
            {
                Load();
            }
        }

        public bool DebugWorld
        {
            get { return debugWorld; }
            set
            {
                // Saving only when the value actually changes avoids rewriting the file when the
                // same value is assigned again.
                if (debugWorld != value)
                {
                    debugWorld = value;
                    Save();
                }
                debugWorld = value;
            }
        }

        public bool UnlockAllTools
        {
            get { return unlockTools; }
            set
            {
                if (unlockTools != value)
                {
                    unlockTools = value;
                    Save();
                }
                unlockTools = value;
            }
        }

        public bool StartWith900Gold
        {
            get { return startWith900Gold; }
            set
            {
                if (startWith900Gold != value)
                {
                    startWith900Gold = value;
                    Save();
                }
                startWith900Gold = value;
            }
        }

        public bool UseDebugSave
        {
            get { return useDebugSave; }
            set
            {
                if (useDebugSave != value)
                {
                    useDebugSave = value;
                    Save();
                }
                useDebugSave = value;
            }
        }

        public bool AlwaysNewSaveFile
        {
            get { return alwaysNewSaveFile; }
            set
            {
                if (alwaysNewSaveFile != value)
                {
                    alwaysNewSaveFile = value;
                    Save();
                }
                alwaysNewSaveFile = value;
            }
        }

        public bool IgnoreCutscenes
        {
            get { return ignoreCutscenes; }
            set
            {
                if (ignoreCutscenes != value)
                {
                    ignoreCutscenes = value;
                    Save();
                }
                ignoreCutscenes = value;
            }
        }

        /// <summary>
        /// Writes a 10-byte record: the 4-byte version, then the six flags as one byte each, in the
        /// exact order Load reads them. File.OpenWrite does not truncate an existing file, so each
        /// save overwrites the first 10 bytes in place.
        /// </summary>
        void Save()
        {
            FileStream fs = File.OpenWrite(FileName);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(Version);
            bw.Write(debugWorld);
            bw.Write(unlockTools);
            bw.Write(useDebugSave);
            bw.Write(alwaysNewSaveFile);
            bw.Write(startWith900Gold);
            bw.Write(ignoreCutscenes);
            bw.Close();
            fs.Close();
        }

        /// <summary>
        /// A missing file or a version mismatch leaves every flag at its current value, which is
        /// false at OnEnable. A file shorter than the record makes ReadBoolean throw
        /// EndOfStreamException.
        /// </summary>
        void Load()
        {
            if (File.Exists(FileName))
            {
                FileStream fs = File.OpenRead(FileName);
                BinaryReader br = new BinaryReader(fs);
                int version = br.ReadInt32();
                if (version != Version)
                {
                    br.Close();
                    fs.Close();
                    return;
                }
                debugWorld = br.ReadBoolean();
                unlockTools = br.ReadBoolean();
                useDebugSave = br.ReadBoolean();
                alwaysNewSaveFile = br.ReadBoolean();
                startWith900Gold = br.ReadBoolean();
                ignoreCutscenes = br.ReadBoolean();
                br.Close();
                fs.Close();
            }
        }
    }
}
