// Stands in for UnityEngine.Resources, ResourceRequest and TextAsset. Assets are read from data/Resources/:
//   <path>.prefab  a prefab: a text file naming the components of its root object, one type a line
//                  (full or short type name, looked up in every loaded assembly; blank lines and # comments skipped);
//                  the root carries a RectTransform unless a line names Transform;
//   <path>.txt / .json / .bytes / .csv / .xml   a TextAsset;
//   <path>.asset   a ScriptableObject asking for it: `field = V` a line, V as a prefab field's value;
//   anything else (Sprite, Texture2D, AudioClip, Material, Font ...) is a blank placeholder named after the path.
// A missing prefab or text asset is null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void Forget() { s_Cache.Clear(); }

        private static string FileOf(string path, string ext) { return Path.Combine(DataPaths.ResourcesDir, path + ext); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type t = systemTypeInstance ?? typeof(Object);
            string key = t.FullName + "|" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
            Object result = LoadUncached(path, t);
            if (result != null) s_Cache[key] = result;
            return result;
        }

        private static Object LoadUncached(string path, Type t)
        {
            bool wantsPrefab = t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
            if (wantsPrefab && File.Exists(FileOf(path, ".prefab")))
            {
                GameObject prefab = Prefabs.Load(path, FileOf(path, ".prefab"));
                if (prefab == null || t == typeof(Object) || t == typeof(GameObject)) return prefab;
                return prefab.GetComponent(t);
            }
            if (t == typeof(Object) || t == typeof(TextAsset))
            {
                foreach (string ext in s_TextExtensions)
                    if (File.Exists(FileOf(path, ext)))
                    {
                        TextAsset ta = new TextAsset(File.ReadAllBytes(FileOf(path, ext)));
                        ta.name = Path.GetFileName(path);
                        return ta;
                    }
                return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t) && File.Exists(FileOf(path, ".asset"))) return Prefabs.LoadAsset(path, FileOf(path, ".asset"), t);
            if (wantsPrefab || t.IsAbstract) return null;
            return Placeholder(path, t);
        }

        // A blank piece of art (or other asset) named after its path.
        internal static Object Placeholder(string path, Type t)
        {
            Object o;
            if (typeof(ScriptableObject).IsAssignableFrom(t)) o = ScriptableObject.CreateInstance(t);
            else
            {
                try { o = (Object)Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { return null; }
            }
            o.name = Path.GetFileName(path);
            return o;
        }


        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.m_Asset = Load(path, type);
            request.m_Progress = 0.9f;
            PlayerLoop.FinishNextFrame(request);
            return request;
        }


        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            PlayerLoop.FinishNextFrame(op);
            return op;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> list = new List<Object>(PlayerLoop.FindObjects(type, true));
            foreach (Object o in s_Cache.Values)
                if (o && type.IsInstanceOfType(o) && !list.Contains(o)) list.Add(o);
            return list.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in FindObjectsOfTypeAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
