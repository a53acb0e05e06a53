/*
 * Starts the game and fans out Unity's per-frame callbacks. Start initialises subsystems in a
 * fixed order and then opens either the test UIs or the login UI. OnUpdate, OnLateUpdate and
 * OnFixedUpdate pump the UI manager, the main-thread queue and the multicast delegates that other
 * objects register.
 */
using DG.Tweening;
using UnityEngine;

public class GameManager : Singleton<GameManager> {
    Callback updateDelegate;
    Callback lateUpdateDelegate;
    Callback fixedUpdateDelegate;
    public static float cameraScale = 1;

    public void Start() {
       
        Debug.Log("GameManager Start");
        Time.timeScale = 1;
        InitDoTween();
        Singleton<UIManager>.GetInstance().OnStart();
        Singleton<DataManager>.GetInstance().Init();
        AudioManager.GetInstance().Init();
        Singleton<ResourceHelper>.GetInstance().Init();
        Singleton<PlayerData>.GetInstance().Init();

        // GameMain's isTest flag opens the touch and game UIs directly; otherwise the login UI
        // opens.
        if (GameMain.Get().isTest) {
            UIBase<TouchUI>.GetInstance().Open();
            UIBase<GameUI>.GetInstance().Open();
        } else {
            UIBase<LoginUI>.GetInstance().Open();
        }
    }


    public void OnDestory() {
    }

    public void OnUpdate() {
        Singleton<UIManager>.GetInstance().OnUpdate();
        // Queued main-thread actions run before the registered update delegates, so work posted
        // from other threads is visible to them in the same frame.
        MainThreadActionQueue.Process();
        
        if (updateDelegate != null) {
            updateDelegate();
        }
    }

    public void OnLateUpdate() {
        if (lateUpdateDelegate != null) {
            lateUpdateDelegate();
        }
    }

    public void OnFixedUpdate() {
        if (fixedUpdateDelegate != null) {
            fixedUpdateDelegate();
        }
    }

    public void AddUpdateDelegate(Callback inDelegete) {
        // Delegates are multicast: adding the same method twice runs it twice per frame, and each
        // Remove takes off one instance.
        updateDelegate += inDelegete;
    }
    
    public void RemoveUpdateDelegate(Callback inDelegete) {
        updateDelegate -= inDelegete;
    }

    public void AddLateUpdateDelegate(Callback inDelegete) {
        lateUpdateDelegate += inDelegete;
    }

    public void RemoveLateUpdateDelegate(Callback inDelegete) {
        lateUpdateDelegate -= inDelegete;
    }
    
    public void AddFixedUpdateDelegate(Callback inDelegete) {
        fixedUpdateDelegate += inDelegete;
    }

    public void RemoveFixedUpdateDelegate(Callback inDelegete) {
        fixedUpdateDelegate -= inDelegete;
    }
    
    public void InitDoTween() {
        DOTween.defaultEaseType = Ease.Linear;
    }

    // 必须要强制分辨率比例 因为要适配PC端长宽比为720:1280的手机 分辨率比例也必须为这个
    public void SetResolution() {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
            // cameraScale uses the width before the resize below; a 640-wide window gives 2.
            cameraScale = 1280f / Screen.width;
        }
        float scale = (float)Screen.height / Screen.width;
        // Width is fixed at 1280 and height keeps the screen's aspect. Example: a 1080 by 2340
        // screen gives a scale of about 2.167 and a height of 2773.
        Screen.SetResolution(1280, (int)(1280 * scale), true);
    }
}
