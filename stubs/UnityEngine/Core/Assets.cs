// Part of the UnityEngine stand-in (no Unity counterpart of its own): where the player's data lies, how a
// prefab file becomes a prefab, how a type named in a file is found, and the scene builders by name.
//  - data/ is GAME_DATA_DIR, else the first folder named data/ found walking up from the current directory,
//    then from the program's own folder; the save folder is GAME_SAVE_DIR, else <temp>/game-save.
using System;
using System.Collections;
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

    // A prefab file, one entry a line (blank lines and # comments skipped):
    //   Type                      a component of the root object
    //   PATH: [Type ...]          a child object at PATH ('/'-separated under the root, parents made on the
    //                             way) with those components
    //   [PATH ]Type.field = V ... a serialized field of the root's (or PATH's) component of that type: each V
    //                             is a path in the prefab ('.' the root), given as the GameObject, its
    //                             Transform or its component of the field's type (for a field of an asset
    //                             type, e.g. a ScriptableObject, a resource path); several make an array or
    //                             list; a field of number, bool, enum or string type takes the text; of
    //                             Vector3 type x,y,z; of Quaternion type its Euler angles x,y,z; of
    //                             AnimationCurve type its keys time,value[,inTangent,outTangent] ...
    //   [PATH ]Type.member -> TARGET Type.Method [ARG]
    //                             the editor's wiring (a persistent call): the UnityEvent field or property
    //                             member of the root's (or PATH's) component of that type calls Method of
    //                             TARGET's component of that type (TARGET a path, '.' the root; of the
    //                             type GameObject: TARGET's GameObject itself, e.g. SetActive); ARG is the
    //                             argument the editor stores: @PATH an object of the prefab (the GameObject,
    //                             or its component of the parameter's type), else a literal string, number,
    //                             bool or enum name; no ARG: the event's own values (Toggle.onValueChanged's
    //                             bool) for a method that takes them, else none. Instantiate copies it; a
    //                             click on the Button (Toggle ...) runs it. Read before the '=' and ':' forms.
    //   [PATH ]Type.list[I].field = V ...   a field (V as above) of the I-th element of a list or array of a
    //                             serializable class or struct
    //   [PATH ]GameObject.active = false     the object is held inactive in the prefab
    //   [PATH ]Transform.m_LocalPosition = x,y,z   the object's local position
    // Fields left null get the blank placeholders as any other prefab's.
    internal static class Prefabs
    {
        // The prefab as an asset: outside every scene, never woken; its fields filled with placeholders.
        internal static GameObject Load(string path, string file)
        {
            List<Type> types = new List<Type>();
            List<string[]> children = new List<string[]>(), fields = new List<string[]>(), wires = new List<string[]>();
            bool plainTransform = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int arrow = line.IndexOf("->");
                if (arrow > 0) { wires.Add(new[] { line.Substring(0, arrow).Trim(), line.Substring(arrow + 2).Trim() }); continue; }
                int eq = line.IndexOf('='), colon = line.IndexOf(':');
                if (eq > 0) { fields.Add(new[] { line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim() }); continue; }
                if (colon > 0) { children.Add(new[] { line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim() }); continue; }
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
                foreach (string[] child in children)
                {
                    GameObject at = Child(go, child[0]);
                    foreach (string name in child[1].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Type t = TypeLookup.Find(name);
                        if (t == null) { Debug.LogError("Prefab " + path + ": no type named " + name); continue; }
                        Component c = t == typeof(RectTransform) || t == typeof(Transform) ? null : at.AddComponent(t);
                        if (c != null) made.Add(c);
                    }
                }
                foreach (string[] field in fields) SetField(path, go, field[0], field[1]);
                foreach (Component c in made) FieldFiller.FillComponent(c, true, 0);
                foreach (string[] wire in wires) Wire(path, go, wire[0], wire[1]);
                return go;
            }
            finally { PlayerLoop.EndAsset(); }
        }

        // A ScriptableObject's asset file <path>.asset: `field = V` a line (V as a prefab field's value).
        internal static Object LoadAsset(string path, string file, Type t)
        {
            Object asset = Resources.Placeholder(path, t);
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq <= 0) continue;
                FieldInfo f = null;
                for (Type at = t; at != null && f == null; at = at.BaseType)
                    f = at.GetField(line.Substring(0, eq).Trim(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) { Debug.LogError("Asset " + path + ": no field " + line.Substring(0, eq).Trim()); continue; }
                f.SetValue(asset, FieldValue(null, f.FieldType, line.Substring(eq + 1).Trim()));
            }
            return asset;
        }

        private static GameObject Child(GameObject root, string childPath)
        {
            Transform at = root.transform;
            if (childPath == ".") return root;
            foreach (string name in childPath.Split('/'))
            {
                Transform next = at.Find(name);
                if (next == null)
                {
                    next = new GameObject(name, typeof(RectTransform)).transform;
                    next.SetParent(at, false);
                }
                at = next;
            }
            return at.gameObject;
        }

        private static void SetField(string path, GameObject root, string target, string values)
        {
            string[] left = target.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            GameObject owner = left.Length > 1 ? Child(root, left[0]) : root;
            string member = left[left.Length - 1];
            int bracket = member.IndexOf('[');
            if (bracket > 0) { SetElementField(path, root, owner, member, bracket, values); return; }
            int dot = member.LastIndexOf('.');
            // GameObject.active = false: an object that the prefab holds inactive
            if (member == "GameObject.active") { owner.m_ActiveSelf = bool.Parse(values); return; }
            // set as the engine sets a local position (a RectTransform's x and y through its anchored position)
            if (member == "Transform.m_LocalPosition") { owner.transform.localPosition = (Vector3)Value(root, typeof(Vector3), values); return; }
            Type type = dot > 0 ? TypeLookup.Find(member.Substring(0, dot)) : null;
            Component c = type != null ? owner.GetComponent(type) : null;
            FieldInfo f = null;
            for (Type t = c != null ? c.GetType() : null; t != null && f == null; t = t.BaseType)
                f = t.GetField(member.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f == null) { Debug.LogError("Prefab " + path + ": no field " + target); return; }
            f.SetValue(c, FieldValue(root, f.FieldType, values));
        }

        // A field's value from the words V ...: each word an element of an array or list field, else the whole text.
        private static object FieldValue(GameObject root, Type ft, string values)
        {
            Type element = ft.IsArray ? ft.GetElementType() : Serialized.IsList(ft) ? ft.GetGenericArguments()[0] : null;
            if (element == null) return Value(root, ft, values);
            string[] words = values.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            IList list = ft.IsArray ? Array.CreateInstance(element, words.Length) : (IList)Activator.CreateInstance(ft);
            for (int i = 0; i < words.Length; i++)
            {
                object v = Value(root, element, words[i]);
                if (ft.IsArray) list[i] = v; else list.Add(v);
            }
            return list;
        }

        // Type.list[i].field = V ...: a field of the i-th element (a serializable class or struct, made as needed) of a
        // list or array field, as the editor stores a list of such objects.
        private static void SetElementField(string path, GameObject root, GameObject owner, string member, int bracket, string values)
        {
            int dot = member.LastIndexOf('.', bracket), close = member.IndexOf(']', bracket);
            Type type = dot > 0 ? TypeLookup.Find(member.Substring(0, dot)) : null;
            Component c = type != null ? owner.GetComponent(type) : null;
            FieldInfo f = null;
            for (Type t = c != null ? c.GetType() : null; t != null && f == null; t = t.BaseType)
                f = t.GetField(member.Substring(dot + 1, bracket - dot - 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            Type element = f == null ? null : f.FieldType.IsArray ? f.FieldType.GetElementType() : Serialized.IsList(f.FieldType) ? f.FieldType.GetGenericArguments()[0] : null;
            FieldInfo sub = element == null || close < 0 ? null : element.GetField(member.Substring(close + 2), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (sub == null) { Debug.LogError("Prefab " + path + ": no field " + member); return; }
            int index = int.Parse(member.Substring(bracket + 1, close - bracket - 1));
            IList list = (IList)f.GetValue(c);
            List<object> items = new List<object>();
            if (list != null) foreach (object o in list) items.Add(o);
            while (items.Count <= index) items.Add(Serialized.New(element));
            sub.SetValue(items[index], FieldValue(root, sub.FieldType, values));
            IList made = f.FieldType.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(f.FieldType);
            for (int i = 0; i < items.Count; i++) { if (f.FieldType.IsArray) made[i] = items[i]; else made.Add(items[i]); }
            f.SetValue(c, made);
        }

        private static void Wire(string path, GameObject root, string source, string call)
        {
            char[] blanks = { ' ', '\t' };
            string[] left = source.Split(blanks, StringSplitOptions.RemoveEmptyEntries);
            string[] right = call.Split(blanks, 3, StringSplitOptions.RemoveEmptyEntries);
            string error = left.Length < 1 || left.Length > 2 || right.Length < 2 ? "a wiring line is [PATH ]Type.member -> TARGET Type.Method [ARG]" : null;
            if (error == null)
            {
                Component from = Wiring.ComponentNamed(left.Length > 1 ? Child(root, left[0]) : root, left[left.Length - 1]);
                // TARGET GameObject.Method: a method of the GameObject itself (SetActive), as the editor offers it.
                Object to = right[1].StartsWith("GameObject.") ? Child(root, right[0]) : (Object)Wiring.ComponentNamed(Child(root, right[0]), right[1]);
                string arg = right.Length > 2 ? right[2].Trim() : null;
                object value = arg != null && arg.StartsWith("@") ? Child(root, arg.Substring(1)) : (object)arg;
                error = from == null || to == null ? "no component " + (from == null ? left[left.Length - 1] : right[1])
                    : Wiring.Wire(from, Wiring.MemberName(left[left.Length - 1]), to, Wiring.MemberName(right[1]), arg != null, value);
            }
            if (error != null) Debug.LogError("Prefab " + path + ": " + error + " (" + source + " -> " + call + ")");
        }

        private static object Value(GameObject root, Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Vector3) || type == typeof(Quaternion))
            {
                // x,y,z: a position, or a rotation's Euler angles
                string[] xyz = text.Split(',');
                Vector3 v = new Vector3(float.Parse(xyz[0], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(xyz[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xyz[2], System.Globalization.CultureInfo.InvariantCulture));
                return type == typeof(Vector3) ? (object)v : Quaternion.Euler(v);
            }
            if (type == typeof(AnimationCurve))
            {
                List<Keyframe> keys = new List<Keyframe>();
                foreach (string key in text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    float[] n = Array.ConvertAll(key.Split(','), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture));
                    keys.Add(n.Length > 2 ? new Keyframe(n[0], n[1], n[2], n[3]) : new Keyframe(n[0], n[1]));
                }
                return new AnimationCurve(keys.ToArray());
            }
            if (!typeof(Object).IsAssignableFrom(type)) return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
            if (type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return Resources.Load(text, type);
            GameObject at = Child(root, text);
            if (type == typeof(GameObject)) return at;
            if (typeof(Transform).IsAssignableFrom(type)) return at.transform;
            return at.GetComponent(type);
        }
    }

    // The editor's wiring of a UnityEvent to a method (a persistent call), for prefab files and scene builders.
    internal static class Wiring
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The object's component of the type named before the last '.' of Type.member.
        internal static Component ComponentNamed(GameObject go, string typeDotMember)
        {
            int dot = typeDotMember.LastIndexOf('.');
            Type type = dot > 0 ? TypeLookup.Find(typeDotMember.Substring(0, dot)) : null;
            return type == null ? null : go.GetComponent(type);
        }

        internal static string MemberName(string typeDotMember) { return typeDotMember.Substring(typeDotMember.LastIndexOf('.') + 1); }

        // Adds to source's UnityEvent field or property `member` a persistent call of target's `method`: with
        // arg (an object given as itself, or a GameObject for its component of the parameter's type; a text
        // converted to the parameter's type) when hasArg, else with the event's own values or none.
        // Null when wired, else what is wrong.
        internal static string Wire(Component source, string member, Object target, string method, bool hasArg, object arg)
        {
            Events.UnityEventBase ev = EventOf(source, member);
            if (ev == null) return source.GetType().Name + " has no UnityEvent " + member;
            Type[] values = ev.ValueTypes();
            Events.PersistentCall dynamicCall = null, plainCall = null;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Members))
                {
                    if (m.Name != method || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object converted;
                    if (hasArg)
                    {
                        if (ps.Length == 1 && Convert(arg, ps[0].ParameterType, out converted) && plainCall == null)
                            plainCall = new Events.PersistentCall { Target = target, Method = m, HasArgument = true, Argument = converted };
                    }
                    else if (ps.Length == 0 && plainCall == null)
                        plainCall = new Events.PersistentCall { Target = target, Method = m };
                    else if (ps.Length > 0 && ps.Length == values.Length && dynamicCall == null && Takes(ps, values))
                        dynamicCall = new Events.PersistentCall { Target = target, Method = m };
                }
            Events.PersistentCall call = dynamicCall ?? plainCall;
            if (call == null) return target.GetType().Name + " has no method " + method + (hasArg ? " taking '" + arg + "'" : " taking no argument or the event's values");
            ev.AddPersistentCall(call);
            return null;
        }

        private static Events.UnityEventBase EventOf(Component source, string member)
        {
            for (Type t = source.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, Members);
                if (f != null && typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                {
                    if (f.GetValue(source) == null) f.SetValue(source, Serialized.New(f.FieldType));
                    return (Events.UnityEventBase)f.GetValue(source);
                }
                PropertyInfo p = t.GetProperty(member, Members);
                if (p != null && p.CanRead && typeof(Events.UnityEventBase).IsAssignableFrom(p.PropertyType)) return (Events.UnityEventBase)p.GetValue(source, null);
            }
            return null;
        }

        private static bool Takes(ParameterInfo[] ps, Type[] values)
        {
            for (int i = 0; i < ps.Length; i++)
                if (!ps[i].ParameterType.IsAssignableFrom(values[i])) return false;
            return true;
        }

        private static bool Convert(object arg, Type type, out object value)
        {
            value = null;
            if (arg == null) return !type.IsValueType;
            GameObject go = arg is Component ? ((Component)arg).gameObject : arg as GameObject;
            if (type.IsInstanceOfType(arg)) value = arg;
            else if (go != null && type == typeof(GameObject)) value = go;
            else if (go != null && typeof(Component).IsAssignableFrom(type)) value = go.GetComponent(type);
            else if (arg is string)
                try
                {
                    string text = (string)arg;
                    value = type.IsEnum ? Enum.Parse(type, text, true) : type == typeof(bool) ? bool.Parse(text)
                        : System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException) { }
            return value != null;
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
