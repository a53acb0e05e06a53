/*
 * Static wrapper over SceneManager. The asynchronous variants allow one load at a time, kept in
 * static fields, and poll the AsyncOperation from a GameManager update hook until it is done.
 * Finish callbacks are queued on MainThreadActionQueue rather than called directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader
{
    #region 场景的跳转
    //场景跳转
    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    //场景卸载
    public static void DeactivateScene(string sceneName)
    {
        SceneManager.UnloadScene(sceneName);
    }

    //场景附加
    public static void LoadSceneAdd(string sceneName)
    {
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
    }

    //异步场景跳转
    public static void LoadSceneAsync(string sceneName,
        Callback finishCall = null, Callback<float> updateCall = null)
    {
        // A second asynchronous call while one runs is logged and dropped, and its callbacks never
        // run.
        if (loading)
        {
            Debug.LogWarning("SceneLoader is working.");
            return;
        }
        operation = SceneManager.LoadSceneAsync(sceneName);
        loading = true;
        finishCallback = finishCall;
        updateCallback = updateCall;
        GameManager.GetInstance().AddUpdateDelegate(OnUpdate);
    }

    //场景异步附加
    public static void LoadSceneAsyncAdd(string sceneName,
        Callback finishCall = null, Callback<float> updateCall = null)
    {
        if (loading)
        {
            Debug.LogWarning("SceneLoader is working.");
            return;
        }
        operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        loading = true;
        finishCallback = finishCall;
        updateCallback = updateCall;
        GameManager.GetInstance().AddUpdateDelegate(OnUpdate);
    }

    private static AsyncOperation operation = null;
    private static Callback finishCallback;
    private static Callback<float> updateCallback;
    private static bool loading = false;

    /// <summary>
    /// Progress is reported every frame before isDone is checked, so the finishing frame still
    /// reports. The loading flag is cleared and the hook removed before the finish callback is
    /// queued, so that callback may start another asynchronous load.
    /// </summary>
    private static void OnUpdate()
    {
        if (updateCallback != null)
            updateCallback(operation.progress);

        if (operation.isDone)
        {
            loading = false;
            operation = null;
            Debug.Log("enter scene : finish");
            GameManager.GetInstance().RemoveUpdateDelegate(OnUpdate);
            if (finishCallback != null)
            {
                MainThreadActionQueue.Add(() =>
                {
                    finishCallback();
                });
            }
        }
    }
    #endregion
}
