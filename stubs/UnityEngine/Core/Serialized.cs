// Part of the UnityEngine stand-in (no Unity counterpart of its own): what Unity's serializer does to a
// script's fields. Serialized fields are public or [SerializeField], not static, readonly or [NonSerialized].
//  - FieldFiller: fills them as Unity's loader would: strings "", arrays and lists empty, [Serializable]
//    classes new; for scene objects and prefabs also a null GameObject/Component reference gets a blank child
//    object named after the field, carrying a RectTransform and that component, filled the same way a few
//    levels deep (the blank placeholder for the missing layout and art), unless [HideInInspector] (set by the code).
//  - Cloner: Instantiate as a deep copy of the object tree and of its components' serialized fields, with
//    references into the copied tree pointing to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialized
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> s_GameFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_StubFields = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly StubsAssembly = typeof(Object).Assembly;

        internal static bool IsGameType(Type t) { return t.Assembly != StubsAssembly && !IsSystem(t); }

        private static bool IsSystem(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Microsoft.") || t.Assembly == typeof(object).Assembly;
        }

        // The serialized fields that the game's own classes declare (base classes first).
        internal static FieldInfo[] GameFields(Type type)
        {
            FieldInfo[] result;
            if (s_GameFields.TryGetValue(type, out result)) return result;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                if (IsGameType(t)) chain.Insert(0, t);
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    list.Add(f);
                }
            result = list.ToArray();
            s_GameFields[type] = result;
            return result;
        }

        // Every instance field that a stand-in's own class declares, but those of the object model's base
        // classes (their state is copied by the Cloner itself).
        internal static FieldInfo[] StubFields(Type type)
        {
            FieldInfo[] result;
            if (s_StubFields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform)) break;
                if (t.Assembly != StubsAssembly) continue;
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (!f.IsStatic && !f.IsLiteral) list.Add(f);
            }
            result = list.ToArray();
            s_StubFields[type] = result;
            return result;
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static bool IsPlainArray(Type t) { return t.IsArray && t.GetArrayRank() == 1 && !t.GetElementType().IsArray; }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }

    internal static class FieldFiller
    {
        private const int PlaceholderDepth = 3;
        private const int ClassDepth = 7;

        internal static void FillComponent(Component c, bool placeholders, int depth)
        {
            if (c == null || !Serialized.IsGameType(c.GetType())) return;
            foreach (FieldInfo f in Serialized.GameFields(c.GetType()))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(c);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    // a reference hidden from the inspector is the code's to set (none is stored in the layout)
                    if (placeholders && depth < PlaceholderDepth && ReferenceEquals(value, null) && !f.IsDefined(typeof(HideInInspector), false))
                    {
                        Object made = Placeholder(c, f.Name, ft, depth);
                        if (made != null) f.SetValue(c, made);
                    }
                    continue;
                }
                object filled = Fill(value, ft, 0);
                if (!ReferenceEquals(filled, value)) f.SetValue(c, filled);
            }
        }

        // A ScriptableObject or a [Serializable] class made by the code.
        internal static void FillObject(object o, Component owner, int depth)
        {
            foreach (FieldInfo f in Serialized.GameFields(o.GetType()))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                object value = f.GetValue(o);
                object filled = Fill(value, f.FieldType, depth);
                if (!ReferenceEquals(filled, value)) f.SetValue(o, filled);
            }
        }

        private static object Fill(object value, Type ft, int depth)
        {
            if (ft == typeof(string)) return value ?? "";
            if (Serialized.IsPlainArray(ft)) return value ?? Array.CreateInstance(ft.GetElementType(), 0);
            if (Serialized.IsList(ft)) return value ?? Activator.CreateInstance(ft);
            if (value == null && depth < ClassDepth && Serialized.IsSerializableClass(ft))
            {
                object o = Serialized.New(ft);
                if (Serialized.IsGameType(ft)) FillObject(o, null, depth + 1);
                return o;
            }
            if (value != null && depth < ClassDepth && !ft.IsValueType && Serialized.IsSerializableClass(value.GetType()) && Serialized.IsGameType(value.GetType()))
                FillObject(value, null, depth + 1);
            return value;
        }

        private static Object Placeholder(Component owner, string fieldName, Type ft, int depth)
        {
            bool wantsGo = ft == typeof(GameObject);
            bool wantsTransform = typeof(Transform).IsAssignableFrom(ft);
            if (!wantsGo && !(typeof(Component).IsAssignableFrom(ft) && (wantsTransform || !ft.IsAbstract))) return null;
            GameObject child = new GameObject(fieldName, typeof(RectTransform));
            child.transform.SetParent(owner.transform, false);
            if (wantsGo) return child;
            if (wantsTransform) return child.transform;
            Component made = child.AddComponent(ft);
            FillComponent(made, true, depth + 1);
            return made;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAliveObject(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).m_GameObject;
            if (src == null)
            {
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.NewInstanceId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(new ReferenceComparer());
            GameObject root;
            PlayerLoop.BeginDefer();
            try
            {
                root = CopyTree(src, map);
                root.name = src.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
                Transform t = root.m_Transform;
                if (position.HasValue)
                {
                    if (parent != null) PlayerLoop.SetParent(t, parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    if (worldPositionStays)
                    {
                        t.localPosition = src.m_Transform.position;
                        t.localRotation = src.m_Transform.rotation;
                        t.localScale = src.m_Transform.lossyScale;
                    }
                    PlayerLoop.SetParent(t, parent, worldPositionStays);
                }
            }
            finally { PlayerLoop.EndDefer(); }
            if (original is GameObject) return root;
            object mapped;
            return map.TryGetValue(original, out mapped) ? (Object)mapped : null;
        }

        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            Transform st = src.m_Transform;
            bool rect = st is RectTransform;
            GameObject go = rect ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            Transform t = go.m_Transform;
            map[src] = go;
            map[st] = t;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (rect) ((RectTransform)t).CopyLayoutFrom((RectTransform)st);
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = PlayerLoop.AddComponentRaw(go, c.GetType());
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CopyTree(child.m_GameObject, map);
                Transform ct = cc.m_Transform;
                PlayerLoop.RootList(ct).Remove(ct);
                ct.m_Parent = t;
                t.m_Children.Add(ct);
            }
            return go;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serialized.StubFields(src.GetType()))
            {
                object v = CopyStubValue(f.GetValue(src), map);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
            foreach (FieldInfo f in Serialized.GameFields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), f.FieldType, map, 0);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        private static readonly object Skip = new object();

        private static object Remap(Object o, Dictionary<object, object> map)
        {
            object mapped;
            return map.TryGetValue(o, out mapped) ? mapped : o;
        }

        // A serialized field of the game's: copied as Unity's serializer copies it.
        private static object CopyValue(object v, Type ft, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object) return Remap((Object)v, map);
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType) return v;
            if (v is Array && Serialized.IsPlainArray(vt))
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), vt.GetElementType(), map, depth + 1);
                    copy.SetValue(ReferenceEquals(e, Skip) ? null : e, i);
                }
                return copy;
            }
            if (Serialized.IsList(vt))
            {
                IList list = (IList)v;
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in list)
                {
                    object e = CopyValue(item, vt.GetGenericArguments()[0], map, depth + 1);
                    copy.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return copy;
            }
            if (v is Events.UnityEventBase) return CopyStubObject(v, map);
            if (depth < 10 && Serialized.IsSerializableClass(vt))
            {
                if (!Serialized.IsGameType(vt)) return CopyStubObject(v, map);
                object copy = Serialized.New(vt);
                foreach (FieldInfo f in Serialized.GameFields(vt))
                {
                    object e = CopyValue(f.GetValue(v), f.FieldType, map, depth + 1);
                    if (!ReferenceEquals(e, Skip)) f.SetValue(copy, e);
                }
                return copy;
            }
            return Skip;
        }

        // A field of a stand-in component: its state is kept, references into the tree remapped; objects
        // that hold runtime listeners (UnityEvent ...) start fresh, as serialization leaves them.
        private static object CopyStubValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object) return Remap((Object)v, map);
            Type vt = v.GetType();
            if (vt.IsValueType || v is string) return v;
            if (v is Delegate) return Skip;
            if (v is Array && Serialized.IsPlainArray(vt))
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = a.GetValue(i);
                    copy.SetValue(e is Object ? Remap((Object)e, map) : e, i);
                }
                return copy;
            }
            if (Serialized.IsList(vt) && !typeof(Delegate).IsAssignableFrom(vt.GetGenericArguments()[0]))
            {
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) copy.Add(e is Object ? Remap((Object)e, map) : e);
                return copy;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !vt.IsAbstract && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return CopyStubObject(v, map);
            return Skip;
        }

        // A [Serializable] instance of a stand-in's class (AnimationCurve ...): a new one with the template's
        // state; a UnityEvent keeps its persistent calls (targets and object arguments into the copy) and
        // starts with no runtime listeners.
        private static object CopyStubObject(object v, Dictionary<object, object> map)
        {
            object copy = Serialized.New(v.GetType());
            Events.UnityEventBase ev = v as Events.UnityEventBase;
            if (ev != null)
            {
                foreach (Events.PersistentCall call in ev.PersistentCalls())
                    ((Events.UnityEventBase)copy).AddPersistentCall(new Events.PersistentCall
                    {
                        Target = (Object)Remap(call.Target, map),
                        Method = call.Method,
                        HasArgument = call.HasArgument,
                        Argument = call.Argument is Object ? Remap((Object)call.Argument, map) : call.Argument
                    });
                return copy;
            }
            for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object e = CopyStubValue(f.GetValue(v), map);
                    if (!ReferenceEquals(e, Skip)) f.SetValue(copy, e);
                }
            return copy;
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
