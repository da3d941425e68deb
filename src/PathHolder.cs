using System.IO;
using UnityEngine;

/// <summary>
/// Makes sure, at launch and before the player's data is read or written, that the folder the
/// game keeps its files in (Application.persistentDataPath) exists.
/// </summary>
public class PathHolder
{
    private static PathHolder _instance;

    public static PathHolder Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PathHolder();
            }
            return _instance;
        }
    }

    public void Init()
    {
        string path = Application.persistentDataPath;
        if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }
}
