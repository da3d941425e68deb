// Part of the UnityEngine stand-in (no Unity counterpart of its own): where the player's data lies, how a
// prefab file becomes a prefab, how a type named in a file is found, and the scene builders by name.
//  - data/ is GAME_DATA_DIR, else the first folder named data/ found walking up from the current directory,
//    then from the program's own folder; the save folder is GAME_SAVE_DIR, else <temp>/game-save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    internal static class DataPaths
    {
        private static string s_Key, s_Dir;

        internal static string DataDir
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                string key = env + "|" + Directory.GetCurrentDirectory();
                if (s_Dir != null && s_Key == key) return s_Dir;
                s_Key = key;
                s_Dir = !string.IsNullOrEmpty(env) ? Path.GetFullPath(env)
                    : (Walk(Directory.GetCurrentDirectory()) ?? Walk(AppContext.BaseDirectory) ?? Path.Combine(Directory.GetCurrentDirectory(), "data"));
                return s_Dir;
            }
        }

        private static string Walk(string from)
        {
            for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "data");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        internal static string ResourcesDir { get { return Path.Combine(DataDir, "Resources"); } }

        internal static string SaveDir
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                return !string.IsNullOrEmpty(env) ? Path.GetFullPath(env) : Path.Combine(Path.GetTempPath(), "game-save");
            }
        }
    }

    internal static class TypeLookup
    {
        private static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();
        private static bool s_Loaded;

        // Loads the game's assembly and those the program references, so that a prefab can name their types.
        private static void LoadReferenced()
        {
            if (s_Loaded) return;
            s_Loaded = true;
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
                foreach (AssemblyName n in entry.GetReferencedAssemblies())
                    try { Assembly.Load(n); } catch (Exception) { }
            try { Assembly.Load("Game"); } catch (Exception) { }
        }

        internal static Type Find(string name)
        {
            Type found;
            if (s_Cache.TryGetValue(name, out found)) return found;
            LoadReferenced();
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies)
            {
                found = a.GetType(name, false);
                if (found != null) break;
            }
            // By its short name: the game's and the stand-in's components before any other assembly's types.
            Array.Sort(assemblies, (x, y) => Rank(x).CompareTo(Rank(y)));
            if (found == null)
                foreach (Assembly a in assemblies)
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                        if (t != null && t.Name == name && !t.IsNested && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
                    if (found != null) break;
                }
            s_Cache[name] = found;
            return found;
        }

        private static int Rank(Assembly a)
        {
            string n = a.GetName().Name;
            return n == "Game" ? 0 : n == "Stubs" ? 1 : 2;
        }
    }

    internal static class Prefabs
    {
        // The prefab as an asset: outside every scene, never woken; its fields filled with placeholders.
        internal static GameObject Load(string path, string file)
        {
            List<Type> types = new List<Type>();
            bool plainTransform = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Type t = TypeLookup.Find(line);
                if (t == null) { Debug.LogError("Prefab " + path + ": no type named " + line); continue; }
                if (t == typeof(Transform)) plainTransform = true;
                else if (t != typeof(RectTransform)) types.Add(t);
            }
            PlayerLoop.BeginAsset();
            try
            {
                GameObject go = plainTransform ? new GameObject(Path.GetFileName(path)) : new GameObject(Path.GetFileName(path), typeof(RectTransform));
                List<Component> made = new List<Component>();
                foreach (Type t in types)
                {
                    Component c = go.AddComponent(t);
                    if (c != null) made.Add(c);
                }
                foreach (Component c in made) FieldFiller.FillComponent(c, true, 0);
                return go;
            }
            finally { PlayerLoop.EndAsset(); }
        }
    }

    internal static class SceneBuilders
    {
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();

        internal static void Register(string name, Action build) { s_Builders[name] = build; }

        internal static Action Get(string name)
        {
            Action a;
            return name != null && s_Builders.TryGetValue(name, out a) ? a : null;
        }

        internal static bool Has(string name) { return Get(name) != null; }

        internal static void Clear() { s_Builders.Clear(); }
    }
}
