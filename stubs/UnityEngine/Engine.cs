// Stand-in for the Unity engine's player loop. It keeps the scene's objects, runs their callbacks
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines,
// Invoke and delayed Destroy. Engine.Step advances one frame by a given time; the host and the
// tests drive the game with it. An exception in a callback is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_SceneObjects = new List<GameObject>();
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        internal static int s_AssetLoading;
        internal static int s_Building;
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static float s_FixedTime;

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        /// <summary>Runs one frame that lasts deltaTime seconds of real time.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);

            float frameDelta = Time.deltaTime;
            while (s_FixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.s_DeltaTime = Time.fixedDeltaTime;
                // Start runs only after this loop, so a behaviour that has not started yet gets no
                // FixedUpdate in this frame. Unity calls Start before a behaviour's first
                // FixedUpdate.
                foreach (Behaviour b in Snapshot()) if (b.m_Started) Call(b, "FixedUpdate", null);
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.s_DeltaTime = frameDelta;

            foreach (Behaviour b in Snapshot())
                if (!b.m_Started && b.isActiveAndEnabled) { b.m_Started = true; Call(b, "Start", null); }
            // The list is taken before the loop, and the loop checks only m_Started. A behaviour
            // disabled or destroyed by an earlier Update in this frame still gets its own Update
            // here, and LateUpdate below works the same way. Unity skips such a behaviour.
            foreach (Behaviour b in Snapshot()) if (b.m_Started) Call(b, "Update", null);
            RunCoroutines(false);
            RunInvokes();
            AsyncOperation.UpdateAll();
            foreach (Behaviour b in Snapshot()) if (b.m_Started) Call(b, "LateUpdate", null);
            UI.CanvasUpdateRegistry.PerformUpdate();
            RunCoroutines(true);
            RunPendingDestroys();
        }

        static List<Behaviour> Snapshot()
        {
            var list = new List<Behaviour>(s_Behaviours.Count);
            foreach (Behaviour b in s_Behaviours)
                if (b.isActiveAndEnabled) list.Add(b);
            return list;
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract) { found = m; break; }
                if (found != null) break;
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the named method on the component when it has one; true when it did.</summary>
        internal static bool Call(Component target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                object result = m.Invoke(target, args);
                // Any message that returns an IEnumerator runs as a coroutine here, Update,
                // LateUpdate and Invoke targets included. Unity does this only for some messages,
                // such as Start.
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        // ---------------------------------------------------------------- activation

        internal static void RefreshActivation(GameObject go)
        {
            if (go.m_IsAsset || go.m_Building || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now != go.m_ActivatedState)
            {
                go.m_ActivatedState = now;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed || !(c is Behaviour b)) continue;
                    if (now) Wake(b);
                    else
                    {
                        if (b.m_Enabled) Call(b, "OnDisable", null);
                        if (b is MonoBehaviour mb) StopCoroutines(mb);
                    }
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) RefreshActivation(child.gameObject);
        }

        // Awake once, then OnEnable while the behaviour is still enabled on an active object.
        static void Wake(Behaviour b)
        {
            if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake", null); }
            if (b.m_Enabled && !b.m_Destroyed && b.gameObject.m_ActivatedState) Call(b, "OnEnable", null);
        }

        internal static void AwakeAdded(Component c)
        {
            if (c is Behaviour b && c.gameObject.m_ActivatedState) Wake(b);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.m_ActivatedState || b.m_Destroyed) return;
            if (b.m_Enabled) Wake(b);
            else Call(b, "OnDisable", null);
        }

        // ---------------------------------------------------------------- destruction

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunPendingDestroys()
        {
            foreach (var pair in s_PendingDestroy.ToArray())
            {
                if (pair.Value > Time.time) continue;
                s_PendingDestroy.Remove(pair);
                DestroyNow(pair.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            go.transform.m_Parent = null;
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            go.m_Destroyed = true;
            s_SceneObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b)
            {
                if (b.m_Enabled && b.gameObject.m_ActivatedState) Call(b, "OnDisable", null);
                if (b.m_Awoken) Call(b, "OnDestroy", null);
                if (b is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb, null); }
                s_Behaviours.Remove(b);
            }
            c.m_Destroyed = true;
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.m_Child = null; co.m_Wait = null; co.m_EndOfFrame = false;
            co.m_ResumeTime = 0; co.m_ResumeFrame = 0;
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { Finish(co); return; }
            object y = co.m_Routine.Current;
            switch (y)
            {
                case WaitForSeconds w: co.m_ResumeTime = Time.time + w.m_Seconds; break;
                case WaitForEndOfFrame _: co.m_EndOfFrame = true; break;
                case Coroutine c: co.m_Child = c; break;
                case CustomYieldInstruction _:
                case AsyncOperation _: co.m_Wait = y; break;
                case IEnumerator e: co.m_Child = StartCoroutine(co.m_Owner, e); break;
                default: co.m_ResumeFrame = Time.frameCount + 1; break;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.m_EndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.m_Child != null) return co.m_Child.m_Done;
            if (co.m_Wait is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (co.m_Wait is AsyncOperation op) return op.isDone;
            if (co.m_ResumeFrame > 0) return Time.frameCount >= co.m_ResumeFrame;
            return Time.time >= co.m_ResumeTime;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null) Finish(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.m_Owner == owner) Finish(co);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.owner == owner && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.time > Time.time || !s_Invokes.Contains(e)) continue;
                if (e.owner == null) { s_Invokes.Remove(e); continue; }
                if (e.repeat > 0) e.time += e.repeat;
                else s_Invokes.Remove(e);
                if (!Call(e.owner, e.method, null))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }

        // ---------------------------------------------------------------- scenes

        /// <summary>Destroys every root object of the scene, as loading another scene over it does.</summary>
        internal static void UnloadSceneObjects(int scene)
        {
            foreach (GameObject go in s_SceneObjects.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null && go.m_Scene == scene) DestroyNow(go);
        }
    }

    // ---------------------------------------------------------------- yield instructions

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal Coroutine m_Child;
        internal object m_Wait;
        internal bool m_EndOfFrame;
        internal float m_ResumeTime;
        internal int m_ResumeFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
}
