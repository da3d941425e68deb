using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The animations' sounds, read from the table "AnimSoundConfig", one row a sound by its id with the
/// columns audioClipName and isLoop.
/// </summary>
public class AnimSoundConfig
{
    private const string CONFIG_NAME = "AnimSoundConfig";

    private static AnimSoundConfig _instance;

    private readonly Dictionary<string, KeyValuePair<string, bool>> _sounds = new Dictionary<string, KeyValuePair<string, bool>>();

    public static AnimSoundConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnimSoundConfig();
            }
            return _instance;
        }
    }

    /// <summary>Reads the table again, replacing what was read before.</summary>
    public void Init()
    {
        _sounds.Clear();
        MTJSONObject rows = ConfigTableUtil.ReadRows(CONFIG_NAME, false);
        if (rows == null)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows.dict)
        {
            string clip = row.Value.GetString(KeyAnimSoundConfigEnum.audioClipName.ToString(), string.Empty);
            bool loop = row.Value.GetBool(KeyAnimSoundConfigEnum.isLoop.ToString(), false);
            _sounds[row.Key] = new KeyValuePair<string, bool>(clip, loop);
        }
    }
}
