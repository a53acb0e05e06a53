/*
 * Persistent singleton component that starts the GameManager singleton and forwards Unity's
 * Update, LateUpdate and FixedUpdate calls to it, plus a coroutine that sends one HTTP GET and
 * logs the reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameMain : MonoBehaviour {

    private static GameMain instance = null;

    public bool isTest = false;
    public bool useReleaseResource = false;
    public string adTriggerUrl = "http://ads.example/?int=5";
    /// <summary>
    /// Returns null until the first GameMain's Start has run.
    /// </summary>
    public static GameMain Get()
    {
        return GameMain.instance;
    }

    void Start()
    {
        // The first GameMain becomes the instance and survives scene loads; a later copy destroys
        // its own GameObject, so InitGame runs once.
        if (GameMain.instance == null)
        {
            GameMain.instance = this;
            DontDestroyOnLoad(this);
            this.InitGame();
            Debug.Log("GameMain Start");
        }
        else
        {
            if (GameMain.instance != this)
            {
                Destroy(this.gameObject);
            }

        }
    }

    /// <summary>
    /// 初始化游戏
    /// </summary>
    public void InitGame()
    {
        Singleton<GameManager>.GetInstance().Start();
    }

    public void OnDestory()
    {
        Singleton<GameManager>.GetInstance().OnDestory();
    }

    void Update()
    {
        Singleton<GameManager>.GetInstance().OnUpdate();
    }

    private void LateUpdate()
    {
        Singleton<GameManager>.GetInstance().OnLateUpdate();
    }

    private void FixedUpdate()
    {
        Singleton<GameManager>.GetInstance().OnFixedUpdate();
    }

    public void GetAdTrigger()
    {
        StartCoroutine(SendGet(adTriggerUrl));
    }

    /// <summary>
    /// The WWW request is yielded until it finishes; only the error or the response text is logged,
    /// and nothing is returned to the caller.
    /// </summary>
    IEnumerator SendGet(string _url)
    {
        WWW getData = new WWW(_url);
        yield return getData;
        if (getData.error != null)
        {
            Debug.Log(getData.error);
        }
        else
        {
            Debug.Log(getData.text);
        }
    }
}
