// Part of the UnityEngine stand-in (no Unity counterpart of its own): runs the coroutines of MonoBehaviour.
// A coroutine runs at once up to its first yield, then resumes after Update: a null (or any other value)
// the next frame, WaitForSeconds when scaled time has passed, WaitForEndOfFrame at the end of the frame,
// a Coroutine when that one ends, an AsyncOperation when it is done; a yielded IEnumerator (nested routine,
// CustomYieldInstruction, WaitUntil, WaitWhile) runs inside it. It stops with its object (destroyed or inactive).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Reset() { s_Running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_MethodName = methodName;
            co.m_Stack.Add(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            co.m_StepFrame = Time.s_FrameCount;
            co.m_Wait = null;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null) { co.m_Stack.Add(nested); continue; }
                co.m_Wait = current;
                WaitForSeconds wfs = current as WaitForSeconds;
                if (wfs != null) co.m_WaitUntil = Time.s_Time + wfs.m_Seconds;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
        }

        private static bool Ready(Coroutine co)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return false;
            if (co.m_StepFrame == Time.s_FrameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.s_Time >= co.m_WaitUntil;
            Coroutine other = w as Coroutine;
            if (other != null) return other.m_Done;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done) continue;
                MonoBehaviour owner = co.m_Owner;
                if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy) { Finish(co); continue; }
                bool go = endOfFrame ? co.m_Wait is WaitForEndOfFrame : Ready(co);
                if (go) Step(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (co.m_Owner == owner && ReferenceEquals(co.m_Routine, routine)) Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner)) Finish(routine);
        }

        internal static void StopByName(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && co.m_MethodName == methodName) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
        }
    }

    // Invoke and InvokeRepeating: the method is called by name once scaled time reaches its time.
    internal static class Invokes
    {
        private sealed class Entry { public MonoBehaviour Owner; public string Name; public float Time; public float Rate; public int Frame; }
        private static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Reset() { s_Entries.Clear(); }

        internal static void Add(MonoBehaviour owner, string name, float time, float rate)
        {
            Entry e = new Entry();
            e.Owner = owner; e.Name = name; e.Time = Time.s_Time + (time > 0f ? time : 0f); e.Rate = rate; e.Frame = Time.s_FrameCount;
            s_Entries.Add(e);
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            s_Entries.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Entries.Exists(e => ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name));
        }

        internal static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (!s_Entries.Contains(e) || e.Frame == Time.s_FrameCount || Time.s_Time < e.Time) continue;
                if (e.Owner.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (e.Rate >= 0f) { e.Time += e.Rate; e.Frame = Time.s_FrameCount; }
                else s_Entries.Remove(e);
                Messages.Call(e.Owner, e.Name, null);
            }
        }
    }
}
