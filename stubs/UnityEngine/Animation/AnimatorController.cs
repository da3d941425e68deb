// Stand-in for UnityEngine.RuntimeAnimatorController and AnimatorOverrideController: the clips of a controller
// and the clip put in place of each. No controller asset is loaded here, so a controller starts with no clips.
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

        // The clip in place of the original clip of that name: its override, else the original; null when the
        // controller has no clip of that name, and then setting it does nothing.
        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip original = Original(name);
                AnimationClip over;
                if (original != null && m_Overrides.TryGetValue(original, out over) && over != null) return over;
                return original;
            }
            set
            {
                AnimationClip original = Original(name);
                if (original != null) m_Overrides[original] = value;
            }
        }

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
