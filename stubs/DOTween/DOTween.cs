// Stand-in for DOTween (DG.Tweening): tweens that take a value from where it is to an end value
// over time with an ease, after a delay, then call OnComplete once. All tweens run from a hidden
// "[DOTween]" object made on first use; a tween whose target was destroyed is killed quietly, as
// DOTween's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Linear, OutQuad, OutCubic }

    /// <summary>How a path goes through its waypoints: Linear is straight lines between them.</summary>
    public enum PathType { Linear }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Runner;

        internal static void Add(Tween tween)
        {
            if (s_Runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<DOTweenComponent>();
            }
            s_Tweens.Add(tween);
        }

        /// <summary>Moves every tween on by this frame's time; a tween starts the frame after it is made.</summary>
        internal static void UpdateAll()
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (tween.m_Frame == Time.frameCount) continue;
                bool alive;
                try { alive = tween.Advance(tween.m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed after an error: " + e.Message);
                    alive = false;
                }
                if (!alive) s_Tweens.Remove(tween);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                default: return t;
            }
        }
    }

    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.UpdateAll();
    }

    /// <summary>A timed change: waits its delay, then runs its duration through its ease and completes.</summary>
    public class Tween
    {
        readonly Object m_Target;
        readonly float m_Duration;
        readonly Action m_Begin;
        readonly Action<float> m_Apply;
        float m_Elapsed;
        bool m_Started;
        internal readonly int m_Frame = Time.frameCount;
        internal float m_Delay;
        internal bool m_IgnoreTimeScale;
        internal Ease m_Ease = DOTween.defaultEaseType;
        internal TweenCallback m_OnComplete;

        /// <summary>begin takes the start value once the delay is over; apply sets the eased progress.</summary>
        internal Tween(Object target, float duration, Action begin, Action<float> apply)
        {
            m_Target = target;
            m_Duration = duration;
            m_Begin = begin;
            m_Apply = apply;
            DOTween.Add(this);
        }

        /// <summary>Moves the tween on by dt seconds; false once it has completed or its target is gone.</summary>
        internal bool Advance(float dt)
        {
            if (!ReferenceEquals(m_Target, null) && m_Target == null) return false;
            m_Elapsed += dt;
            float run = m_Elapsed - m_Delay + 1e-5f;   // some slack for frame times summed in floats
            if (run < 0) return true;
            if (!m_Started)
            {
                m_Started = true;
                m_Begin?.Invoke();
            }
            float t = m_Duration > 0 ? Mathf.Clamp01(run / m_Duration) : 1;
            m_Apply?.Invoke(DOTween.Evaluate(m_Ease, t));
            if (t < 1) return true;
            m_OnComplete?.Invoke();
            return false;
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(Object target, float duration, Action begin, Action<float> apply) : base(target, duration, begin, apply) { }

        /// <summary>A tween of a value read by get and written by set, from its value at the start to end.</summary>
        internal static Tweener To<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(target, duration, () => start = get(), t => set(lerp(start, end, t)));
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new Tween(null, delay, null, null) { m_IgnoreTimeScale = ignoreTimeScale, m_OnComplete = callback };

        /// <summary>Calls onVirtualUpdate each frame with a value eased from 'from' to 'to'.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            new Tweener(null, duration, null, t => onVirtualUpdate(Mathf.LerpUnclamped(from, to, t)));
    }
}
