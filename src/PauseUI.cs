/*
 * Runs the pause menu. Exit and resume both only close it. Back closes the in-game touch and game
 * UIs and this menu, then loads the Login scene asynchronously. LoginUI reopens once the load
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;


public class PauseUI : UIBase<PauseUI>
{
    private RectTransform panel;
    
    public PauseUI()
    {
        mName = "PauseUI";
    }

    public override void OnStart()
    {
        Debug.Log("PauseUI OnStart");

        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        panel.Find("exitBtn").GetComponent<Button>().onClick.AddListener(CloseSelf);
        panel.Find("resumeBtn").GetComponent<Button>().onClick.AddListener(CloseSelf);
        panel.Find("backBtn").GetComponent<Button>().onClick.AddListener(BackToMenu);
    }

    public override void OnDestory()
    {
    }

    public void CloseSelf()
    {
        AudioManager.PlayClick();

        Close();
    }

    /// <summary>
    /// Passed to SceneLoader by BackToMenu, so LoginUI opens only after the Login scene has loaded.
    /// </summary>
    public void LoadFinish()
    {
        UIBase<LoginUI>.GetInstance().Open();
    }

    public void BackToMenu()
    {
        AudioManager.PlayClick();

        UIBase<TouchUI>.GetInstance().Close();
        UIBase<GameUI>.GetInstance().Close();        

        // The in-game UIs and this menu close before the scene load starts.
        Close();

        SceneLoader.LoadSceneAsync("Level/Login", LoadFinish);
    }
}
