using System;
using System.Collections.Generic;

namespace QuabeRex
{
    /// <summary>
    /// Named events: handlers of none to four typed arguments are registered under a string name
    /// and called, in the order they were registered, by ExecuteEvent with the same name.
    /// </summary>
    public static class EventManager
    {
        private static readonly Dictionary<string, List<Delegate>> _events = new Dictionary<string, List<Delegate>>();

        public static void RegisterEvent(string eventName, Action handler) { Register(eventName, handler); }
        public static void RegisterEvent<T1>(string eventName, Action<T1> handler) { Register(eventName, handler); }
        public static void RegisterEvent<T1, T2>(string eventName, Action<T1, T2> handler) { Register(eventName, handler); }
        public static void RegisterEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> handler) { Register(eventName, handler); }
        public static void RegisterEvent<T1, T2, T3, T4>(string eventName, Action<T1, T2, T3, T4> handler) { Register(eventName, handler); }

        public static void UnregisterEvent(string eventName, Action handler) { Unregister(eventName, handler); }
        public static void UnregisterEvent<T1>(string eventName, Action<T1> handler) { Unregister(eventName, handler); }
        public static void UnregisterEvent<T1, T2>(string eventName, Action<T1, T2> handler) { Unregister(eventName, handler); }
        public static void UnregisterEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> handler) { Unregister(eventName, handler); }
        public static void UnregisterEvent<T1, T2, T3, T4>(string eventName, Action<T1, T2, T3, T4> handler) { Unregister(eventName, handler); }

        public static void ExecuteEvent(string eventName)
        {
            foreach (Delegate d in Handlers(eventName))
            {
                Action a = d as Action;
                if (a != null) a(); else Invoke(eventName, d);
            }
        }

        public static void ExecuteEvent<T1>(string eventName, T1 arg1)
        {
            foreach (Delegate d in Handlers(eventName))
            {
                Action<T1> a = d as Action<T1>;
                if (a != null) a(arg1); else Invoke(eventName, d, arg1);
            }
        }

        public static void ExecuteEvent<T1, T2>(string eventName, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in Handlers(eventName))
            {
                Action<T1, T2> a = d as Action<T1, T2>;
                if (a != null) a(arg1, arg2); else Invoke(eventName, d, arg1, arg2);
            }
        }

        public static void ExecuteEvent<T1, T2, T3>(string eventName, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate d in Handlers(eventName))
            {
                Action<T1, T2, T3> a = d as Action<T1, T2, T3>;
                if (a != null) a(arg1, arg2, arg3); else Invoke(eventName, d, arg1, arg2, arg3);
            }
        }

        public static void ExecuteEvent<T1, T2, T3, T4>(string eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            foreach (Delegate d in Handlers(eventName))
            {
                Action<T1, T2, T3, T4> a = d as Action<T1, T2, T3, T4>;
                if (a != null) a(arg1, arg2, arg3, arg4); else Invoke(eventName, d, arg1, arg2, arg3, arg4);
            }
        }

        private static void Register(string eventName, Delegate handler)
        {
            if (eventName == null || handler == null) return;
            List<Delegate> list;
            if (!_events.TryGetValue(eventName, out list))
            {
                list = new List<Delegate>();
                _events.Add(eventName, list);
            }
            // A handler is held once, so registering again in OnEnable after Awake does not call it twice.
            if (!list.Contains(handler)) list.Add(handler);
        }

        private static void Unregister(string eventName, Delegate handler)
        {
            List<Delegate> list;
            if (eventName != null && _events.TryGetValue(eventName, out list))
            {
                list.Remove(handler);
            }
        }

        /// <summary>A copy, so handlers may register or unregister while the event runs.</summary>
        private static Delegate[] Handlers(string eventName)
        {
            List<Delegate> list;
            if (eventName == null || !_events.TryGetValue(eventName, out list)) return new Delegate[0];
            return list.ToArray();
        }

        /// <summary>
        /// A handler whose argument types differ from the inferred ones at the call (an int passed to
        /// an Action&lt;long&gt;, a value where the handler takes a base type it is not variant in) is
        /// called through reflection when the counts agree; other handlers are skipped with an error.
        /// </summary>
        private static void Invoke(string eventName, Delegate d, params object[] args)
        {
            System.Reflection.ParameterInfo[] ps = d.Method.GetParameters();
            if (ps.Length != args.Length)
            {
                MTDebug.LogErrorFormat("EventManager: {0} has a handler of {1} arguments, called with {2}", eventName, ps.Length, args.Length);
                return;
            }
            for (int i = 0; i < args.Length; i++)
            {
                Type type = ps[i].ParameterType;
                if (args[i] != null && !type.IsInstanceOfType(args[i]))
                {
                    args[i] = type.IsEnum ? Enum.ToObject(type, args[i]) : Convert.ChangeType(args[i], type);
                }
            }
            try
            {
                d.DynamicInvoke(args);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
