using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The model prefabs of the map characters' skins, read from the table "CharactorModelPathConfig"
/// (columns as KeyCharactorModelPathConfigEnum names them): one row a character by its id, with
/// the lists SkinIndex and Path side by side (a skin index and its prefab's path).
/// </summary>
public class CharactorModelPath
{
    private const string CONFIG_NAME = "CharactorModelPathConfig";

    private static CharactorModelPath _instance;

    private readonly Dictionary<string, Dictionary<int, string>> _paths = new Dictionary<string, Dictionary<int, string>>();

    private CharactorModelPath()
    {
    }

    public static CharactorModelPath Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharactorModelPath();
            }
            return _instance;
        }
    }

    /// <summary>The prefab of a character's skin; empty when the table has none.</summary>
    public string GetPath(string charactorId, int skinIndex)
    {
        Dictionary<int, string> skins;
        string path;
        if (charactorId != null && _paths.TryGetValue(charactorId, out skins) && skins.TryGetValue(skinIndex, out path))
        {
            return path;
        }
        return string.Empty;
    }

    /// <summary>Reads the table again, replacing what was read before.</summary>
    public void Init()
    {
        _paths.Clear();
        MTJSONObject rows = ConfigTableUtil.ReadRows(CONFIG_NAME, false);
        if (rows == null)
        {
            return;
        }
        foreach (var pair in rows.dict)
        {
            List<string> indexes = ConfigTableUtil.ReadStrings(pair.Value, KeyCharactorModelPathConfigEnum.SkinIndex.ToString());
            List<string> paths = ConfigTableUtil.ReadStrings(pair.Value, KeyCharactorModelPathConfigEnum.Path.ToString());
            var skins = new Dictionary<int, string>();
            for (int i = 0; i < indexes.Count && i < paths.Count; i++)
            {
                int index;
                if (int.TryParse(indexes[i], out index))
                {
                    skins[index] = paths[i];
                }
            }
            _paths[pair.Key] = skins;
        }
    }
}
