// Stand-in for UnityEngine.Animator (Mecanim): keeps the state last played per layer and the parameters set;
// a played state poses the object as its clip ends (no time runs within a state).
// GetCurrentAnimatorStateInfo(layer).IsName reports the state last played on that layer.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
        readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion rootRotation
        {
            get { return transform != null ? transform.rotation : Quaternion.identity; }
        }

        // CRC-32 of the name, as Unity hashes state and parameter names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            SetState(layer, StringToHash(stateName), StringToHash("Base Layer." + stateName), normalizedTime);
        }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            AnimatorStateInfo current = GetCurrentAnimatorStateInfo(layer);
            if (stateNameHash == current.fullPathHash || stateNameHash == current.shortNameHash)
                SetState(layer, current.shortNameHash, current.fullPathHash, normalizedTime);
            else
                SetState(layer, stateNameHash, stateNameHash, normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        void SetState(int layer, int shortHash, int fullHash, float normalizedTime)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_ShortNameHash = shortHash;
            info.m_FullPathHash = fullHash;
            m_States[layer < 0 ? 0 : layer] = info;
            // the pose the state ends in: its clip (the controller's clip of the state's name) sampled at its end
            if (runtimeAnimatorController == null) return;
            foreach (AnimationClip clip in runtimeAnimatorController.m_Clips)
                if (clip != null && (StringToHash(clip.name) == shortHash || StringToHash("Base Layer." + clip.name) == fullHash))
                    clip.SampleAnimation(gameObject, clip.length);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            m_States.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out info);
            return info;
        }

        // No transitions run, so there is never a next state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }

        public void Update(float deltaTime) { }

        public void SetTrigger(string name) { m_Triggers.Add(StringToHash(name)); }

        public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }

        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
        }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetTarget(AvatarTarget targetIndex, float targetNormalizedTime) { }
    }

    public struct AnimatorStateInfo
    {
        internal int m_ShortNameHash;
        internal int m_FullPathHash;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPathHash || hash == m_ShortNameHash;
        }

        public int fullPathHash { get { return m_FullPathHash; } }
        public int shortNameHash { get { return m_ShortNameHash; } }
    }

    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public enum AvatarTarget { Root = 0, Body = 1, LeftFoot = 2, RightFoot = 3, LeftHand = 4, RightHand = 5 }

    public struct MatchTargetWeightMask
    {
        // MatchTarget moves nothing here, so the weights are not kept.
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { }
    }

    // Behaviour on an animator state; the stand-in runs no state machine, so its callbacks are not called.
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
