// Stand-in for UnityEngine.Animator and its assets (controllers, clips, events): it records the current state and the parameters; no clip runs and no animation event fires.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController() { }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public class AnimationClip : Object { }

    public sealed class AnimationEvent { }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Time;
        public float normalizedTime => m_Time;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        int m_State;
        float m_Time;

        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // FNV-1a, stable across runs
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        // hash 0 restarts the current state
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateNameHash != 0) m_State = stateNameHash;
            m_Time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        /// <summary>
        /// The layerIndex is ignored here, while Unity reports the state of the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Hash = m_State, m_Time = m_Time };

        /// <summary>
        /// Does nothing here, while Unity's Update advances the animator by deltaTime, so
        /// normalizedTime stays where Play put it.
        /// </summary>
        public void Update(float deltaTime) { }
        public void StopRecording() { }

        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public float GetFloat(string name) => m_Params.TryGetValue(name, out var v) && v is float f ? f : 0f;
    }
}
