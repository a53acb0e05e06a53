// Stand-in for the Unity engine's animation (UnityEngine): the legacy Animation with its clips and
// states, and the Animator with its state machine reduced to named states. Nothing moves; both
// only keep which state plays and for how long.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A clip has no curves here, so its length is set by whoever makes it (1 s blank).</summary>
    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1;
    }

    [Serializable]
    public sealed class AnimationState
    {
        [SerializeField] internal string m_Name;
        [SerializeField] internal AnimationClip m_Clip;

        public float length => m_Clip != null ? m_Clip.length : 0;
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] List<AnimationState> m_States = new List<AnimationState>();
        AnimationState m_Current;
        float m_End;

        public AnimationState this[string name] => m_States.Find(s => s.m_Name == name);

        /// <summary>Adds the clip as a state called newName, replacing a state of that name.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.m_Name == newName);
            m_States.Add(new AnimationState { m_Name = newName, m_Clip = clip });
        }

        public AnimationClip GetClip(string name) => this[name]?.m_Clip;

        /// <summary>Plays the named state from its start (scaled time); false when there is none.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Current = state;
            m_End = Time.time + state.length;
            return true;
        }

    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public bool IsName(string name) => m_Name != null && m_Name == name;
    }

    /// <summary>
    /// Layer 0 only. Its states are the comma-separated names in <c>states</c> (settable from a
    /// prefab as states=Idle,Run); the first is where the animator starts. A cross-fade is in
    /// transition for its duration in seconds (states count as 1 s long), then the next state is
    /// the current one.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        [SerializeField] string m_States = "";
        string m_Current;
        string m_Next;
        float m_TransitionLeft;

        public string states
        {
            get { return m_States; }
            set { m_States = value ?? ""; m_Current = m_Next = null; }
        }

        string[] StateNames => m_States.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        string Current => m_Current ?? (StateNames.Length > 0 ? StateNames[0] : null);

        /// <summary>A stable hash of the name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        public bool HasState(int layerIndex, int stateID) =>
            layerIndex == 0 && Array.Exists(StateNames, s => StringToHash(s) == stateID);

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            if (Array.IndexOf(StateNames, stateName) < 0)
            {
                Debug.LogWarning("Animator.CrossFade: State could not be found: " + stateName);
                return;
            }
            if (m_Next != null) m_Current = m_Next;
            m_Next = stateName;
            m_TransitionLeft = normalizedTransitionDuration;
            if (m_TransitionLeft <= 0) Finish();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = Current };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_Next };
        public bool IsInTransition(int layerIndex) => m_Next != null;

        void Finish()
        {
            m_Current = m_Next;
            m_Next = null;
        }

        void Update()
        {
            if (m_Next == null) return;
            m_TransitionLeft -= Time.deltaTime;
            if (m_TransitionLeft <= 0) Finish();
        }
    }
}
