/*
 * Runs the main menu. OnStart finds the widgets, wires the buttons, keeps the menu hidden behind a
 * mask and logo, and starts DelayShow to reveal it. Player state lives in the PlayerData singleton
 * and is mirrored to PlayerPrefs on each change, so name, gold, skin and login day persist.
 * Choosing a mode either opens StartReadyUI or calls StartGame, which closes this menu, opens
 * LoadingUI and loads the Game scene asynchronously. LoadFinish then opens the in-game UIs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class LoginUI : UIBase<LoginUI>
{
    private RectTransform bg;
    private RectTransform panel;
    private RectTransform maskBg;
    private RectTransform logoPanel;
    private Text nameText;
    private Text goldText;
    private Image holePic;
    private Button adBtn;

    /// <summary>
    /// Realtime at which StartGame began; LoadFinish subtracts it to log how long the load took.
    /// </summary>
    private float lastTime;
    /// <summary>
    /// Skin id currently on screen; ChangeSkin steps from it through the unlocked skins.
    /// </summary>
    private int curShowSkinId;

    public LoginUI()
    {
        mName = "LoginUI";
    }

    public override void OnStart()
    {
        Debug.Log("LoginUI OnStart");
        bg = mRectRoot.Find("bg").GetComponent<RectTransform>();
        // The background and panel stay hidden and the mask covers the screen until DelayShow
        // reveals them.
        bg.gameObject.SetActive(false);

        maskBg = mRectRoot.Find("maskBg").GetComponent<RectTransform>();
        maskBg.gameObject.SetActive(true);

        logoPanel = mRectRoot.Find("Logo").GetComponent<RectTransform>();
        logoPanel.gameObject.SetActive(true);

        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        panel.Find("startBtn").GetComponent<Button>().onClick.AddListener(()=> { SelectGameMode(0); });
        panel.Find("startBtn1").GetComponent<Button>().onClick.AddListener(() => { SelectGameMode(1); });
        panel.Find("startBtn2").GetComponent<Button>().onClick.AddListener(() => { SelectGameMode(2); });
        panel.Find("optionBtn").GetComponent<Button>().onClick.AddListener(OpenOptionUI);
        panel.Find("skinBtn").GetComponent<Button>().onClick.AddListener(OpenSkinUI);
        panel.Find("signBtn").GetComponent<Button>().onClick.AddListener(OpenSignUI);
        panel.Find("leftBtn").GetComponent<Button>().onClick.AddListener(()=> { ChangeSkin(false); });
        panel.Find("rightBtn").GetComponent<Button>().onClick.AddListener(() => { ChangeSkin(true); });

        adBtn = panel.Find("adBtn").GetComponent<Button>();
        adBtn.onClick.AddListener(ShowAd);
        adBtn.gameObject.SetActive(false);

        nameText = panel.Find("nameBg/nameText").GetComponent<Text>();
        string needName = Singleton<PlayerData>.GetInstance().showName;
        // With no saved name, a random one is picked and saved right away.
        if (string.IsNullOrEmpty(needName))
        {
            OnRename();
        }
        else
        {
            nameText.text = needName;
        }
        panel.Find("nameBg/renameBtn").GetComponent<Button>().onClick.AddListener(OnRename);


        goldText = panel.Find("goldBg/goldText").GetComponent<Text>();
        int gold = Singleton<PlayerData>.GetInstance().gold;
        goldText.text = gold.ToString();


        holePic = panel.Find("holePic").GetComponent<Image>();
        UpdateSkin(Singleton<PlayerData>.GetInstance().skinId);


        // The panel stays hidden until DelayShow turns it on, so its buttons can't be pressed
        // while the logo shows.
        panel.gameObject.SetActive(false);

        // The coroutine is run on GameMain's MonoBehaviour.
        GameMain.Get().StartCoroutine(DelayShow());

        AudioManager.GetInstance().PlayBGM("Assets/Art/Sound/UI_bg.mp3");
    }

    /// <summary>
    /// Timeline: at 0.5 s the mask starts fading to clear over 1 s. At 2.5 s the logo hides and the
    /// menu appears. The login day is then counted and the ad button set.
    /// </summary>
    System.Collections.IEnumerator DelayShow()
    {
        yield return new WaitForSeconds(0.5f);
        maskBg.GetComponent<Image>().CrossFadeAlpha(0, 1f, true);

        yield return new WaitForSeconds(2f);
        logoPanel.gameObject.SetActive(false);

        bg.gameObject.SetActive(true);
        panel.gameObject.SetActive(true);

        #region 登陆天数
        int nowTime = DateTime.Now.DayOfYear;
        int loginTime = Singleton<PlayerData>.GetInstance().loginTime;
        // A new day-of-year bumps the counter once and saves both values, so reopening on the same
        // day doesn't count again. For example, saved 40 and today 41 with curLoginDay 3 gives 4.
        if (nowTime != loginTime)
        {
            int curLoginDay = Singleton<PlayerData>.GetInstance().curLoginDay;
            curLoginDay++;
            PlayerPrefs.SetInt("CurLoginDay", curLoginDay);
            Singleton<PlayerData>.GetInstance().curLoginDay = curLoginDay;
            PlayerPrefs.SetInt("LoginTime", nowTime);
            Singleton<PlayerData>.GetInstance().loginTime = nowTime;
            Debug.Log("[Fuck1]第" + curLoginDay + "天登陆(nowTime:"+ nowTime + ")");
        }
        Debug.Log("[Fuck2]" + nowTime);
        #endregion

        // The ad button appears only when the SDK reports an interstitial ad available.
        bool isShow = Sdk.Instance.IsHaveInterstitialAd();
        ShowAdBtn(isShow);

        Sdk.Instance.HideAd(1);
    }

    public void ShowAdBtn(bool isShow)
    {
        adBtn.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// The button hides at once. After 5 seconds, via DOTween, the reward is added to gold and
    /// saved, a tip is shown and the label refreshed; for example, gold 100 and reward 20 gives
    /// 120.
    /// </summary>
    public void GetSetupAdReward(int reward)
    {
        ShowAdBtn(false);
        DOVirtual.DelayedCall(5, ()=> {
            Singleton<TipsManager>.GetInstance().ShowTips(string.Format("恭喜获得点击奖励{0}钻石", reward));
            int newGold = Singleton<PlayerData>.GetInstance().gold + reward;
            PlayerPrefs.SetInt("Gold", newGold);
            Singleton<PlayerData>.GetInstance().gold = newGold;
            UpdateMoney();
        });
    }

    public override void OnDestory()
    {
    }

    public void SelectGameMode(int mode)
    {
        // Button index 0, 1 or 2 is cast straight to GameMode, so the enum order decides which
        // mode each button starts.
        Singleton<PlayerData>.GetInstance().gameMode = (GameMode)mode;
        Debug.Log("选择模式 GameMode " + mode);

        // With ads on, StartReadyUI opens instead of loading directly.
        if (Sdk.Instance.isOpenAd)
        {
            UIBase<StartReadyUI>.GetInstance().Open();
        }
        else
        {
            StartGame();
        }
    }

    public void StartGame()
    {
        AudioManager.PlayClick();

        lastTime = Time.realtimeSinceStartup;
        // The menu closes before the loading screen opens. LoadingUI.UpdateProgress gets the
        // progress and LoadFinish runs when the load is done.
        Close();

        UIBase<LoadingUI>.GetInstance().Open();
        SceneLoader.LoadSceneAsync("Level/Game", LoadFinish, UIBase<LoadingUI>.GetInstance().UpdateProgress);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// SceneLoader calls this after the Game scene loads; it opens the in-game UIs and sends an ad
    /// request of type 1 as JSON.
    /// </summary>
    public void LoadFinish()
    {
        UIBase<TouchUI>.GetInstance().Open();
        UIBase<GameUI>.GetInstance().Open();

        //显示广告
        SdkAdInfo info = new SdkAdInfo()
        {
            adType = 1,
            jewelNum=0,
            funcName=string.Empty
        };
        string str = JsonUtility.ToJson(info);
        Sdk.Instance.ShowAd(str);

        Debug.Log("加载场景  <color=cyan>加载耗时:</color>" + (Time.realtimeSinceStartup - lastTime));

    }

    public void OpenOptionUI()
    {
        AudioManager.PlayClick();

        UIBase<OptionUI>.GetInstance().Open();

        // Integer Random.Range excludes the upper bound, so rand is 0 to 9. rand <= 5 holds for 6
        // of the 10 values, so an ad is requested on about 60% of opens.
        int rand = UnityEngine.Random.Range(0, 10);
        if (rand <= 5)
        {
            SdkAdInfo info = new SdkAdInfo()
            {
                adType = 2,
                jewelNum = 0,
                funcName = string.Empty
            };
            string str = JsonUtility.ToJson(info);
            Sdk.Instance.ShowAd(str);
        }
    }

    public void OpenSkinUI()
    {
        AudioManager.PlayClick();

        UIBase<SkinUI>.GetInstance().Open();

        int rand = UnityEngine.Random.Range(0, 10);
        // rand <= 1 holds only for 0 and 1, about 20% of opens.
        if (rand <= 1)
        {
            SdkAdInfo info = new SdkAdInfo()
            {
                adType = 2,
                jewelNum = 0,
                funcName = string.Empty
            };
            string str = JsonUtility.ToJson(info);
            Sdk.Instance.ShowAd(str);
        }
    }

    public void OpenSignUI()
    {
        AudioManager.PlayClick();

        UIBase<SignInUI>.GetInstance().Open();

        int rand = UnityEngine.Random.Range(0, 10);
        // Same 20% chance as the skin screen.
        if (rand <= 1)
        {
            SdkAdInfo info = new SdkAdInfo()
            {
                adType = 2,
                jewelNum = 0,
                funcName = string.Empty
            };
            string str = JsonUtility.ToJson(info);
            Sdk.Instance.ShowAd(str);
        }
    }

    public void OnRename()
    {
        AudioManager.PlayClick();

        List<string> nameList = Singleton<DataManager>.GetInstance().nameData.config_name;
        // Integer Random.Range excludes the upper bound, so the index runs from 1 to Count-1 and
        // entry 0 is never chosen.
        int rand = UnityEngine.Random.Range(1, nameList.Count);
        nameText.text = nameList[rand];
        PlayerPrefs.SetString("ShowName", nameList[rand]);
        Singleton<PlayerData>.GetInstance().showName = nameList[rand];


    }

    public void ChangeSkin(bool isRight)
    {
        AudioManager.PlayClick();

        //det the unlock skin list
        List<int> unLockList = new List<int>();
        // An isSkinLock value of 1 makes that index selectable here; the indices are collected in
        // ascending order.
        for (int i = 0; i < Singleton<PlayerData>.GetInstance().isSkinLock.Length; i++)
        {
            if (Singleton<PlayerData>.GetInstance().isSkinLock[i] == 1)
            {
                unLockList.Add(i);
            }
        }

        // For example, with unlocked [0,2,5] and 2 showing, index 1 steps right to 5 or left to 0.
        // Past either end the step is rejected and the skin stays. If the current id isn't in the
        // list, IndexOf gives -1, so right picks the first unlocked skin.
        int index = unLockList.IndexOf(curShowSkinId);
        index = isRight ? index + 1 : index - 1;

        if (index < 0 || index >= unLockList.Count)
        {
            Debug.Log("invalid index in unlock skin list");
            return;
        }

        int skinId = unLockList[index];
        
        UpdateSkin(skinId);
    }

    /// <summary>
    /// Shows the avatar sprite and saves the id as the chosen skin; id indexes AvatarList directly.
    /// </summary>
    public void UpdateSkin(int id)
    {
        curShowSkinId = id;

        Debug.Log("[LoingUI] UpdateSkin id " + id);
        List<AvatarData> dataList = Singleton<DataManager>.GetInstance().avatarData.AvatarList;
        holePic.sprite = Singleton<ResourceHelper>.GetInstance().Load<Sprite>(dataList[id].PicRes);
        PlayerPrefs.SetInt("SkinId", id);
        Singleton<PlayerData>.GetInstance().skinId = id;
    }

    /// <summary>
    /// Shows the sprite for the first argument only. Unlike UpdateSkin, it neither changes
    /// curShowSkinId nor saves anything.
    /// </summary>
    public void SkinChange(params object[] objs)
    {
        int id = Convert.ToInt32(objs[0]);
        Debug.Log("[LoingUI] SkinChange id " + id);
        List<AvatarData> dataList = Singleton<DataManager>.GetInstance().avatarData.AvatarList;
        holePic.sprite = Singleton<ResourceHelper>.GetInstance().Load<Sprite>(dataList[id].PicRes);
    }

    public void UpdateMoney()
    {
        int gold = Singleton<PlayerData>.GetInstance().gold;
        goldText.text = gold.ToString();
    }

    /// <summary>
    /// AdOnlineUI is given its type, 20 jewels and a callback name before Open, so the values are
    /// in place when it opens.
    /// </summary>
    public void ShowAd()
    {
        AudioManager.PlayClick();

        UIBase<AdOnlineUI>.GetInstance().showType = 1;
        UIBase<AdOnlineUI>.GetInstance().jewelNum = 20;
        UIBase<AdOnlineUI>.GetInstance().funcName = "OnGetSetupReward";
        UIBase<AdOnlineUI>.GetInstance().Open();
    }
}
