// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): AsyncOperation and the
// SceneManager. Scenes are not written, so loading one replaces the current scene's objects (but
// DontDestroyOnLoad ones) with an empty scene of that name. A load finishes over frames: an async
// load reports its progress each frame, a plain load is done on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        static readonly List<AsyncOperation> s_Running = new List<AsyncOperation>();
        internal int m_FramesLeft;
        readonly int m_Frames;
        bool m_Done;
        internal Action m_OnDone;

        internal AsyncOperation(int frames, Action onDone)
        {
            m_Frames = m_FramesLeft = frames;
            m_OnDone = onDone;
            s_Running.Add(this);
        }

        public bool isDone => m_Done;
        public float progress => m_Done ? 1 : 0.9f * (m_Frames - m_FramesLeft) / m_Frames;

        internal static void UpdateAll()
        {
            foreach (AsyncOperation op in s_Running.ToArray())
            {
                if (--op.m_FramesLeft > 0) continue;
                s_Running.Remove(op);
                op.m_OnDone?.Invoke();
                op.m_Done = true;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public string name => SceneManager.s_Names.TryGetValue(m_Handle, out string n) ? n : string.Empty;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, string> s_Names = new Dictionary<int, string> { { 1, "DontDestroyOnLoad" }, { 2, "Boot" } };
        internal static int s_DontDestroyScene = 1;
        internal static int s_ActiveScene = 2;
        static int s_NextHandle = 3;
        const int AsyncLoadFrames = 5;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(s_ActiveScene);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => new AsyncOperation(1, () => Load(sceneName, mode));

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) =>
            new AsyncOperation(AsyncLoadFrames, () => Load(sceneName, mode));

        /// <summary>
        /// Any scene name loads here, as an empty scene under a new handle. Unity does not load a
        /// name that is not in the build settings or a loaded asset bundle: it logs an error and
        /// LoadSceneAsync gives null.
        /// </summary>
        static void Load(string sceneName, LoadSceneMode mode)
        {
            int handle = s_NextHandle++;
            s_Names[handle] = sceneName;
            if (mode == LoadSceneMode.Single)
                foreach (int old in new List<int>(s_Names.Keys))
                    if (old != s_DontDestroyScene && old != handle)
                    {
                        Engine.UnloadSceneObjects(old);
                        s_Names.Remove(old);
                    }
            if (mode == LoadSceneMode.Single) s_ActiveScene = handle;
            sceneLoaded?.Invoke(new Scene(handle), mode);
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            foreach (var pair in new Dictionary<int, string>(s_Names))
                if (pair.Value == sceneName && pair.Key != s_DontDestroyScene)
                {
                    Engine.UnloadSceneObjects(pair.Key);
                    s_Names.Remove(pair.Key);
                    return true;
                }
            return false;
        }
    }
}
