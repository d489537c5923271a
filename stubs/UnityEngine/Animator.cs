// Stand-in for UnityEngine.Animator, RuntimeAnimatorController and AnimatorUpdateMode: an Animator keeps
// its parameters, speed and update mode, and the controller the host gave it; it plays no state machine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
    }

    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] m_Clips;

        /// <summary>The host's part: the controller asset a lab's Animator is set up with, holding these clips.</summary>
        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            m_Clips = clips;
        }

        public AnimationClip[] animationClips => (AnimationClip[])m_Clips.Clone();
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
        public void SetInteger(string name, int value) => m_Parameters[name] = value;

        /// <summary>A trigger is a bool parameter that stays set until a transition uses it.</summary>
        public void SetTrigger(string name) => m_Parameters[name] = true;

        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out object v) && v is bool b && b;
        public float GetFloat(string name) => m_Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public int GetInteger(string name) => m_Parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
    }
}
