/*
 * The game's bridge to the phone SDK (ads and payment). Instance makes its GameObject "Sdk" on
 * first use; calls go to the SDK's activity through Unity's Android bridge, and the SDK answers by
 * sending a message to this object: the funcName of an ad's SdkAdInfo with its jewelNum, and
 * OnPaySuccess or OnPayFail with a purchase's pay code.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sdk : MonoBehaviour
{
    private static Sdk instance;
    private AndroidJavaObject activity;
    public bool isOpenAd;

    public static Sdk Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Sdk");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Sdk>();
            }
            return instance;
        }
    }

    void Awake()
    {
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        isOpenAd = activity.Call<bool>("IsOpenAd");
    }

    public void ShowAd(string json)
    {
        activity.Call("ShowAd", json);
    }

    public void HideAd(int adType)
    {
        activity.Call("HideAd", adType);
    }

    public bool IsHaveInterstitialAd()
    {
        return activity.Call<bool>("IsHaveInterstitialAd");
    }

    public void JumpToJudge()
    {
        activity.Call("JumpToJudge");
    }

    public void Buy(string json)
    {
        activity.Call("Buy", json);
    }

    // 登录界面看广告奖励
    public void OnGetSetupReward(string jewelNum)
    {
        UIBase<LoginUI>.GetInstance().GetSetupAdReward(int.Parse(jewelNum));
    }

    // 签到双倍奖励
    public void OnGetSignDoubleReward(string jewelNum)
    {
        UIBase<SignInUI>.GetInstance().GetSuccess(true);
    }

    // 看广告开启梦幻开局
    public void OnGetDreamModeReward(string jewelNum)
    {
        UIBase<StartReadyUI>.GetInstance().OnSelectStartMode(StartMode.Dream);
    }

    // 结算多倍奖励
    public void OnGetGameOverDoubleReward(string jewelNum)
    {
        int newGold = Singleton<PlayerData>.GetInstance().gold + int.Parse(jewelNum);
        PlayerPrefs.SetInt("Gold", newGold);
        Singleton<PlayerData>.GetInstance().gold = newGold;
        UIBase<GameOverUI>.GetInstance().CloseSelf();
    }

    // 购买成功, payCode为皮肤Id
    public void OnPaySuccess(string payCode)
    {
        List<AvatarData> dataList = Singleton<DataManager>.GetInstance().avatarData.AvatarList;
        int index = dataList.FindIndex(a => a.Id.ToString() == payCode);
        if (index >= 0)
        {
            UIBase<SkinUI>.GetInstance().BuySuccess(index);
        }
    }

    public void OnPayFail(string payCode)
    {
        Debug.Log("Pay failed " + payCode);
    }
}
