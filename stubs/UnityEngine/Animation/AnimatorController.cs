// Stand-in for UnityEngine.RuntimeAnimatorController and AnimatorOverrideController: the clips a controller
// holds and the clip put in place of each.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> m_Clips = new List<AnimationClip>();

        public AnimationClip[] animationClips { get { return m_Clips.ToArray(); } }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> m_Overrides = new Dictionary<AnimationClip, AnimationClip>();
        RuntimeAnimatorController m_Controller;

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_Clips.Clear();
                m_Overrides.Clear();
                if (value != null) m_Clips.AddRange(value.m_Clips);
            }
        }

        // The override of the original clip of that name; the original when none is set.
        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip original = Original(name);
                return original == null ? null : this[original];
            }
            set
            {
                AnimationClip original = Original(name);
                if (original != null) this[original] = value;
            }
        }

        public AnimationClip this[AnimationClip clip]
        {
            get
            {
                AnimationClip over;
                if (clip != null && m_Overrides.TryGetValue(clip, out over) && over != null) return over;
                return clip;
            }
            set { if (clip != null) m_Overrides[clip] = value; }
        }

        public int overridesCount { get { return m_Clips.Count; } }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (AnimationClip clip in m_Clips)
            {
                AnimationClip over;
                m_Overrides.TryGetValue(clip, out over);
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, over));
            }
        }

        AnimationClip Original(string name)
        {
            foreach (AnimationClip clip in m_Clips)
                if (clip != null && clip.name == name) return clip;
            return null;
        }
    }
}
