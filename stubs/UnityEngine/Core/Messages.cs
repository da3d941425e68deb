// Part of the UnityEngine stand-in (no Unity counterpart of its own): calls the engine's messages (Awake,
// Update, OnDestroy ...), SendMessage and Invoke targets on scripts by name, as Unity does, whatever their
// access; an exception thrown by a script is logged and the loop goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            Dictionary<string, MethodInfo> ofType;
            if (!s_Cache.TryGetValue(type, out ofType)) s_Cache[type] = ofType = new Dictionary<string, MethodInfo>();
            string key = withArg ? name + "(arg)" : name;
            MethodInfo found;
            if (ofType.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && (found == null || !withArg)) found = m;
                    else if (n == 1 && withArg) { found = m; break; }
                }
            }
            ofType[key] = found;
            return found;
        }

        // Calls the method; the value it returns, or null when it has none or throws.
        internal static object Call(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, arg != null);
            if (m == null) return null;
            return Invoke(m, target, arg);
        }

        internal static void CallUpdate(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, false);
            if (m != null && m.GetParameters().Length == 0) Invoke(m, target, null);
        }

        // SendMessage: true when the script has such a method.
        internal static bool Send(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, arg != null);
            if (m == null) return false;
            Invoke(m, target, arg);
            return true;
        }

        // Raises an engine event; a handler that throws is logged and the others still run.
        internal static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        private static object Invoke(MethodInfo m, object target, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { arg };
            if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType) args[0] = Activator.CreateInstance(ps[0].ParameterType);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }
    }
}
