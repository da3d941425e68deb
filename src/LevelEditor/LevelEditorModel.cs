/*
 * Holds the level editor's saved preferences as a JSON dictionary, read and written through
 * LevelEditorController.db, along with the current session username. Init must run before any
 * preference property is used, because the getters read _prefs, which Reset sets to null. Each
 * setter compares against the stored value and writes the whole dictionary back only when
 * something changed. Init builds defaults when nothing is stored or dataVersion is absent, and
 * otherwise migrates older data forward one version at a time.
 */
using UnityEngine;
using QuabeRex.Utils;

namespace LevelEditor
 {
    public class LevelEditorModel
    {
        private const int VERSION = 1;

        private const int PREFS_DATA_VERSION = 2; // Version of prefs file data

        private MTJSONObject _prefs;

        private string _username;

        public LevelEditorModel() { }

        public bool isSwitchingVersion
        {
            get { return _prefs.GetBool("isSwitchingVersion", false); }

            set
            {
                // Comparing with the stored value skips a disk write when nothing changes.
                if (value != isSwitchingVersion)
                {
                    _prefs.Set("isSwitchingVersion", value, true);
                    LevelEditorController.db.WritePrefs(_prefs);
                }
            }
        }

        public string lastUsername
        {
            get { return _prefs.GetString("lastUsername", null); }

            private set
            {
                if (value != lastUsername)
                {
                    _prefs.Set("lastUsername", value, true);
                    LevelEditorController.db.WritePrefs(_prefs);
                }
            }
        }

        public int lastVersion
        {
            get { return _prefs.GetInt("lastVersion", 0); }
            set
            {
                if (value != lastVersion)
                {
                    _prefs.Set("lastVersion", value, true);
                    LevelEditorController.db.WritePrefs(_prefs);
                }
            }
        }

        public int lastLevel
        {
            get { return _prefs.GetInt("lastLevel", 0); }
        }

        public int lastSeed
        {
            get { return _prefs.GetInt("lastSeed", -1); }
        }

        public string username
        {
            get { return _username; }
            set
            {
                // Null or empty names are ignored, so the persisted lastUsername keeps its earlier
                // value; a new name updates both the session field and the saved one.
                if (!string.IsNullOrEmpty(value) && value != _username)
                {
                    lastUsername = _username = value;
                }
            }
        }

        public int version
        {
            get { return VERSION; }
        }

        public void Reset()
        {
            _prefs = null;
            _username = null;
        }

        public void Init()
        {
            Reset();

            _prefs = LevelEditorController.db.ReadPrefs();

            // Data without a dataVersion key counts as unusable, and defaults replace it entirely.
            if (_prefs == null || _prefs["dataVersion"] == null)
            {
                InitPrefs();
            }
            else
            {
                UpdatePrefs();
            }
        }

        public void SetLastLevelInfo(int level, int seed)
        {
            // Level and seed are stored together with a single write whenever either differs.
            if (level != lastLevel || seed != lastSeed)
            {
                _prefs.Set("lastLevel", level, true);
                _prefs.Set("lastSeed", seed, true);
                LevelEditorController.db.WritePrefs(_prefs);
            }
        }

        private void InitPrefs()
        {
            // The defaults are not written here; they reach storage with the first setter or
            // migration that calls WritePrefs.
            _prefs = MTJSONObject.CreateDict();
            _prefs.Add("dataVersion", PREFS_DATA_VERSION);
            _prefs.Add("lastUsername", null);
            _prefs.Add("lastVersion", 0);
            _prefs.Add("lastLevel", 0);
            _prefs.Add("lastSeed", -1);
        }

        private void UpdatePrefs()
        {
            int version = _prefs["dataVersion"].i;

            if (version >= PREFS_DATA_VERSION)
                return;

            // Each pass upgrades one data version, so each branch must advance version for the
            // loop to end.
            while (version < PREFS_DATA_VERSION)
            {
                // Version 1 kept a lastLevels dictionary keyed by version string; for example,
                // lastVersion 3 reads lastLevels["3"] for its level and seed, and falls back to 0
                // and -1 when that entry is missing.
                if (version == 1)
                {
                    int level = 0;
                    int seed = -1;

                    var lastVer = _prefs.GetInt("lastVersion", 0);
                    if (_prefs["lastLevels"] != null)
                    {
                        var level_info = _prefs["lastLevels"][lastVer.ToString()];

                        if (level_info != null)
                        {
                            level = level_info.GetInt("level", 0);
                            seed = level_info.GetInt("seed", -1);
                        }
                    }

                    _prefs.Remove("lastLevels");
                    _prefs.Set("lastLevel", level, true);
                    _prefs.Set("lastSeed", seed, true);
                    version = 2;
                }
            }

            // The new version is stamped and saved once, after all the steps have run.
            _prefs.Set("dataVersion", version, true);
            LevelEditorController.db.WritePrefs(_prefs);
        }
    }
}
