// Stand-in for UnityEngine.Animation (legacy), AnimationState, AnimationClip and PlayMode: the clips added and
// which of them play. A clip plays from Play until its length has passed on Time.time, unless it loops or clamps;
// sampled, its curves pose an object.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // A curve set on the clip: of the property of that type's component on the object at that path under the animated one.
        class Binding
        {
            public string path, property;
            public System.Type type;
            public AnimationCurve curve;
        }

        readonly List<Binding> m_Curves = new List<Binding>();

        public float length { get; internal set; }

        // A float property ("alpha") or one axis of a vector one ("localScale.x").
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            m_Curves.Add(new Binding { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
            Keyframe[] keys = curve.keys;
            if (keys.Length > 0) length = Mathf.Max(length, keys[keys.Length - 1].time);
        }

        // Sets the properties its curves animate on the object and its children to their values at that time.
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (Binding b in m_Curves)
            {
                Transform at = b.path.Length == 0 ? go.transform : go.transform.Find(b.path);
                Component c = at == null ? null : at.GetComponent(b.type);
                string[] property = b.property.Split('.');
                System.Reflection.PropertyInfo p = c == null ? null : c.GetType().GetProperty(property[0]);
                if (p == null) continue;
                float value = b.curve.Evaluate(time);
                if (property.Length == 1) { p.SetValue(c, value, null); continue; }
                Vector3 v = (Vector3)p.GetValue(c, null);
                v["xyz".IndexOf(property[1][0])] = value;
                p.SetValue(c, v, null);
            }
        }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationState
    {
        internal bool m_Playing;
        internal float m_StartTime;
        float m_Time;
        WrapMode m_WrapMode;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        AnimationClip clip;
        public string name { get; set; }
        public bool enabled { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        // Set by the code (sampling) or run on from the last Play.
        public float time
        {
            get { return m_Playing ? m_Time + (Time.time - m_StartTime) : m_Time; }
            set
            {
                m_Time = value;
                m_StartTime = Time.time;
            }
        }

        internal void Start()
        {
            m_Playing = true;
            enabled = true;
            m_Time = 0f;
            m_StartTime = Time.time;
        }

        internal void Stop()
        {
            m_Playing = false;
            enabled = false;
            m_Time = 0f;
        }

        internal bool IsRunning
        {
            get
            {
                if (!m_Playing) return false;
                WrapMode mode = m_WrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
                return time < length;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        WrapMode m_WrapMode;

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set
            {
                m_WrapMode = value;
                foreach (AnimationState s in m_States) s.wrapMode = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.IsRunning) return true;
                return false;
            }
        }

        public AnimationState this[string name] { get { return Find(name); } }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = Find(newName);
            if (old != null) m_States.Remove(old);
            AnimationState state = new AnimationState(clip, newName);
            state.wrapMode = m_WrapMode;
            m_States.Add(state);
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = Find(animation);
            if (state == null) return false;
            foreach (AnimationState s in m_States) if (s != state) s.Stop();
            state.Start();
            return true;
        }

        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.IsRunning;
        }

        public void Stop() { foreach (AnimationState s in m_States) s.Stop(); }
        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s != null) s.Stop();
        }

        public void Rewind(string name)
        {
            AnimationState s = Find(name);
            if (s != null) s.time = 0f;
        }

        // Poses are not computed.
        public void Sample() { }

        public IEnumerator GetEnumerator() { return m_States.GetEnumerator(); }
    }
}
