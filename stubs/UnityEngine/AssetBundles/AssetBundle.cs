// Stands in for UnityEngine.AssetBundle: a bundle file here is a text file that lists the paths of the
// assets it holds, one a line (the plainest working form of a bundle); a missing file loads as null.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly string[] m_AssetNames;

        private AssetBundle(string path, string[] assetNames)
        {
            name = Path.GetFileName(path);
            m_AssetNames = assetNames;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            List<string> names = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                string assetName = line.Trim();
                if (assetName.Length > 0) names.Add(assetName.ToLowerInvariant());
            }
            return new AssetBundle(path, names.ToArray());
        }

        public string[] GetAllAssetNames()
        {
            return (string[])m_AssetNames.Clone();
        }

        // Nothing is loaded from a listed bundle, so unloading frees nothing.
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
