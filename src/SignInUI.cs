/*
 * Runs the seven-day check-in panel: it wires the close, claim and double buttons and shows one
 * check mark per day already claimed. Progress lives in PlayerData fields that are mirrored to
 * PlayerPrefs, and the claim day is stored as a day-of-year number. A claim goes through
 * CheckTimeValidate and then GetSuccess, which advances the counter, refreshes the marks and
 * credits diamonds. The double button checks the same condition but leaves the counter alone; it
 * only passes the doubled amount to AdOnlineUI.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SignInUI : UIBase<SignInUI>
{
    private RectTransform panel = null;
    /// <summary>
    /// Check-mark images gou1 to gou7 sit at indices 0 to 6, so index i stands for day i+1.
    /// </summary>
    private Image[] gouPic = new Image[7];

    public SignInUI()
    {
        this.mName = "SignInUI";
    }

    public override void OnStart()
    {
        Debug.Log("SignInUI OnStart");
        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        panel.Find("exitBtn").GetComponent<Button>().onClick.AddListener(CloseSelf);
        panel.Find("okBtn").GetComponent<Button>().onClick.AddListener(OnSure);
        panel.Find("doubleBtn").GetComponent<Button>().onClick.AddListener(OnSelectDouble);

        for (int i = 0; i < 7; i++)
        {
            gouPic[i] = panel.Find("gou" + (i + 1)).GetComponent<Image>();
        }

        int curGetSignDay = Singleton<PlayerData>.GetInstance().curGetSignDay;
        // A full cycle is reset only when today has not been claimed yet, so the seventh mark
        // stays visible for the rest of the day it was earned.
        if (curGetSignDay == 7 && CheckTimeValidate())
        {
            curGetSignDay = 0;
            PlayerPrefs.SetInt("CurGetSignDay", curGetSignDay);
            Singleton<PlayerData>.GetInstance().curGetSignDay = curGetSignDay;
        }

        UpdateGetReward();
    }

    public void UpdateGetReward()
    {
        int curGetSignDay = Singleton<PlayerData>.GetInstance().curGetSignDay;
        for(int i = 0; i < 7; i++)
        {
            // For example, a counter of 3 shows marks 0, 1 and 2 and hides the other four.
            gouPic[i].gameObject.SetActive(i < curGetSignDay);
        }
    }

    public override void OnDestory()
    {
        
    }

    public void CloseSelf()
    {
        AudioManager.PlayClick();
        Close(false, null);
    }

    public bool CheckTimeValidate()
    {
        // A claim is allowed only when today's day-of-year differs from the day stored at the last
        // claim.
        int curDayOfYear = DateTime.Now.DayOfYear;
        int getSignTime = Singleton<PlayerData>.GetInstance().getSignTime;
        if (curDayOfYear == getSignTime)
        {
            return false;
        }
        return true;
    }

    public void GetSuccess(bool isDouble)
    {
        int curGetSignDay = Singleton<PlayerData>.GetInstance().curGetSignDay;
        curGetSignDay++;
        // With the reset in OnStart, the counter normally goes from 6 to 7 here, which claims the
        // day-7 reward.
        if(curGetSignDay > 7)
        {
            curGetSignDay = 0;
        }
        PlayerPrefs.SetInt("CurGetSignDay", curGetSignDay);
        Singleton<PlayerData>.GetInstance().curGetSignDay = curGetSignDay;
        UpdateGetReward();
        Debug.Log("领取第" + curGetSignDay + "天奖励");
        SignInRewardData signInRewardData = Singleton<DataManager>.GetInstance().GetSignRewardData(curGetSignDay);
        // The counter and marks are already saved at this point, while the claim time and gold are
        // written only when reward data exists.
        if(signInRewardData == null)
        {
            return;
        }
        int curDayOfYear = DateTime.Now.DayOfYear;
        PlayerPrefs.SetInt("GetSignTime", curDayOfYear);
        Singleton<PlayerData>.GetInstance().getSignTime = curDayOfYear;

        // For example, a reward of 50 gives 100 when doubled.
        int getMoney = isDouble ? signInRewardData.CurrencyReward * 2 : signInRewardData.CurrencyReward;
        Singleton<TipsManager>.GetInstance().ShowTips(string.Format("领取第{0}天奖励  {1}钻石", curGetSignDay, getMoney), 200f, 3f);
        int curGoldNum = Singleton<PlayerData>.GetInstance().gold + getMoney;
        PlayerPrefs.SetInt("Gold", curGoldNum);
        Singleton<PlayerData>.GetInstance().gold = curGoldNum;
        UIBase<LoginUI>.GetInstance().UpdateMoney();
    }

    public void OnSure()
    {
        AudioManager.PlayClick();
        if (!CheckTimeValidate())
        {
            Singleton<TipsManager>.GetInstance().ShowTips("请明天再来签到领取吧", 200f, 3f);
            return;
        }
        GetSuccess(false);
    }

    public void OnSelectDouble()
    {
        AudioManager.PlayClick();
        if (!CheckTimeValidate())
        {
            Singleton<TipsManager>.GetInstance().ShowTips("请明天再来签到领取吧", 200f, 3f);
            return;
        }

        // This repeats GetSuccess's next-day calculation without saving it, only to look up the
        // reward to be doubled.
        int curGetSignDay = Singleton<PlayerData>.GetInstance().curGetSignDay;
        curGetSignDay++;
        if (curGetSignDay > 7)
        {
            curGetSignDay = 0;
        }
        SignInRewardData signInRewardData = Singleton<DataManager>.GetInstance().GetSignRewardData(curGetSignDay);
        if (signInRewardData == null)
        {
            return;
        }

        // The ad panel's fields are set before Open so that it shows the doubled amount and knows
        // its callback name.
        UIBase<AdOnlineUI>.GetInstance().showType = 2;
        UIBase<AdOnlineUI>.GetInstance().jewelNum = signInRewardData.CurrencyReward * 2;
        UIBase<AdOnlineUI>.GetInstance().funcName = "OnGetSignDoubleReward";
        UIBase<AdOnlineUI>.GetInstance().Open();
    }
}
