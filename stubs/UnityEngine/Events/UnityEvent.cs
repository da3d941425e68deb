// Stands in for UnityEngine.Events (UnityAction, UnityEvent with 0 to 4 arguments): the persistent calls that
// the editor stores (a prefab's or scene's wiring line: a target object, its method and the argument stored
// with it, else the event's own values), run first as Unity runs them, then the runtime listeners in the order
// they were added; a listener added or removed during Invoke takes effect next time. Instantiate copies the
// persistent calls (their targets into the copy), not the runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // One persistent call: the method on its target, with the argument stored with it (HasArgument), else with
    // the event's own values (a one-parameter method) or none.
    internal sealed class PersistentCall
    {
        internal Object Target;
        internal MethodInfo Method;
        internal bool HasArgument;
        internal object Argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Calls = new List<Delegate>();
        private readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(PersistentCall call) { m_PersistentCalls.Add(call); }

        internal List<PersistentCall> PersistentCalls() { return m_PersistentCalls; }

        // The event's own value types (none for UnityEvent, T0 for UnityEvent<T0> ...).
        internal Type[] ValueTypes()
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
                if (t.IsGenericType && t.BaseType == typeof(UnityEventBase)) return t.GetGenericArguments();
            return Type.EmptyTypes;
        }

        // Runs the persistent calls whose target is not destroyed; an exception of a call ends the Invoke.
        internal void InvokePersistent(object[] values)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (!Object.IsAliveObject(call.Target)) continue;
                object[] args = call.HasArgument ? new[] { call.Argument } : call.Method.GetParameters().Length == 0 ? null : values;
                try { call.Method.Invoke(call.Target, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        internal void AddCall(Delegate call)
        {
            if (call != null) m_Calls.Add(call);
        }

        internal void RemoveCall(Delegate call)
        {
            int i = m_Calls.IndexOf(call);
            if (i >= 0) m_Calls.RemoveAt(i);
        }

        internal Delegate[] Calls()
        {
            return m_Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (Delegate d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(new object[] { arg0, arg1, arg2 });
            foreach (Delegate d in Calls()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            InvokePersistent(new object[] { arg0, arg1, arg2, arg3 });
            foreach (Delegate d in Calls()) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
        }
    }
}
