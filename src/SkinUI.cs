/*
 * Drives the skin shop, with one pager page per avatar record showing that skin's lock state,
 * price and unlock progress. OnStart caches the widgets, loads each page's icon and renders page
 * 0. After that, the pager's change callback re-renders through UpdatePage, whose index also
 * becomes curPage. UseSkin, UnlockSkin and BuySuccess then act on that index. Each writes its
 * change both to PlayerPrefs and to the PlayerData singleton, so the in-memory copy matches what
 * PlayerData.Init would load on the next launch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SkinUI : UIBase<SkinUI>
{
    private RectTransform panel;
    private PageView pageView;
    private Text goldText;
    private Image skinNamePic;
    private Button unlockBtn;
    private Button useBtn;
    private Text moneyText;
    private Image moneyPic;
    private Text skinDesc;
    private Text getDesc;
    private int curPage;
    /// <summary>
    /// Avatar records in page order. A record's list position, not its Id, is the index used for
    /// lock slots, the SkinLocked key and the stored skin id.
    /// </summary>
    private List<AvatarData> dataList;

    public SkinUI()
    {
        mName = "SkinUI";
    }
    public override void OnStart()
    {
        Debug.Log("SkinUI OnStart");
        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        panel.Find("exitBtn").GetComponent<Button>().onClick.AddListener(CloseSelf);

        skinNamePic = panel.Find("Center/nameBg/name").GetComponent<Image>();

        goldText = panel.Find("goldBg/goldText").GetComponent<Text>();
        // Must come after goldText is found, since UpdateMoney writes into it.
        UpdateMoney();

        unlockBtn = panel.Find("Center/unlockBtn").GetComponent<Button>();
        unlockBtn.onClick.AddListener(UnlockSkin);
        // Both buttons start hidden, and the UpdatePage(0) call at the end of OnStart shows the
        // right one.
        unlockBtn.gameObject.SetActive(false);
        useBtn = panel.Find("Center/useBtn").GetComponent<Button>();
        useBtn.onClick.AddListener(UseSkin);
        useBtn.gameObject.SetActive(false);
        moneyText = panel.Find("Center/unlockBtn/moneyText").GetComponent<Text>();
        moneyPic = panel.Find("Center/unlockBtn/moneyPic").GetComponent<Image>();
        skinDesc = panel.Find("Center/skinDesc").GetComponent<Text>();
        getDesc = panel.Find("Center/getDesc").GetComponent<Text>();

        pageView = panel.Find("Center/Scroll View").GetComponent<PageView>();
        pageView.OnPageChanged = UpdatePage;

        dataList = DataManager.GetInstance().avatarData.AvatarList;

        foreach (AvatarData item in dataList)
        {
            // Each record needs a child named "page" plus its Id under the content. If one is
            // absent, Find returns null and the GetComponent call throws.
            RectTransform page = pageView.transform.Find("Viewport/Content/page" + item.Id).GetComponent<RectTransform>();
            Image icon = page.Find("Image").GetComponent<Image>();
            icon.sprite = ResourceHelper.GetInstance().Load<Sprite>(item.PicRes);
        }

        UpdatePage(0);
    }

    public void UpdatePage(int idx)
    {
        if (idx < 0 || idx >= dataList.Count)
        {
            Debug.LogError("Can't Find Hole Avatar Data ! (AvatarList Error)");
        }

        // curPage is what the use and unlock buttons act on, so it is set before any widget is
        // updated.
        curPage = idx;
        AvatarData data = dataList[idx];
        Debug.Log("Update Skin Page " + idx + " Name:" + data.Name);

        skinNamePic.sprite = ResourceHelper.GetInstance().Load<Sprite>(data.NamePicRes);
        skinNamePic.SetNativeSize();

        getDesc.text = data.GetDesc;
        skinDesc.text = data.Desc;

        // A value of 1 means the skin is owned and the use button is shown; 0 means it is still
        // locked. PlayerData keeps 16 slots, so only pages 0 to 15 have one.
        int isLock = PlayerData.GetInstance().isSkinLock[idx];
        if (isLock == 1)
        {
            useBtn.gameObject.SetActive(true);
            unlockBtn.gameObject.SetActive(false);
            // The green achieved marker is appended only when the record has an unlock-condition
            // text.
            if (!string.IsNullOrEmpty(getDesc.text))
            {
                getDesc.text += "<color=#00FF00>(已达成)</color>";
            }
        }
        else
        {
            useBtn.gameObject.SetActive(false);
            unlockBtn.gameObject.SetActive(true);

            // Unlock types are matched as exact, case-sensitive strings. Gold shows the number
            // with the coin icon; Money shows the number plus a yuan suffix and hides the icon.
            if (data.UnlockType == "Gold")
            {
                moneyText.text = data.UnlockNum.ToString();
                moneyPic.gameObject.SetActive(true);
            }
            else if (data.UnlockType == "Money")
            {
                moneyText.text = data.UnlockNum.ToString() + "元";
                moneyPic.gameObject.SetActive(false);
            }
            else if (data.UnlockType == "Day")
            {
                // Condition types show progress instead of a price. With curLoginDay 3 and
                // UnlockNum 7 the text gains a red "(3/7)"; at 7 or more it gains the green
                // marker. The button reads FREE either way.
                if (PlayerData.GetInstance().curLoginDay >= data.UnlockNum)
                {
                    getDesc.text += "<color=#00FF00>(已达成)</color>";
                }
                else
                {
                    getDesc.text += "<color=#FF0000>(" + PlayerData.GetInstance().curLoginDay + "/" + data.UnlockNum + ")</color>";
                }

                moneyText.text = "FREE";
                moneyPic.gameObject.SetActive(false);
            }
            else if (data.UnlockType == "LiveMode")
            {
                if (PlayerData.GetInstance().liveModeNum >= data.UnlockNum)
                {
                    getDesc.text += "<color=#00FF00>(已达成)</color>";
                }
                else
                {
                    getDesc.text += "<color=#FF0000>(" + PlayerData.GetInstance().liveModeNum + "/" + data.UnlockNum + ")</color>";
                }

                moneyText.text = "FREE";
                moneyPic.gameObject.SetActive(false);
            }
            else if (data.UnlockType == "SingleMode")
            {
                if (PlayerData.GetInstance().singleModeNum >= data.UnlockNum)
                {
                    getDesc.text += "<color=#00FF00>(已达成)</color>";
                }
                else
                {
                    getDesc.text += "<color=#FF0000>(" + PlayerData.GetInstance().singleModeNum + "/" + data.UnlockNum + ")</color>";
                }

                moneyText.text = "FREE";
                moneyPic.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Equips the page in view: the page index is saved as SkinId and mirrored in PlayerData. Only
    /// once the close finishes is LoginUI told to show the new skin.
    /// </summary>
    public void UseSkin()
    {
        Debug.Log("UseSkin " + curPage);
        AudioManager.PlayClick();
        PlayerPrefs.SetInt("SkinId", curPage);
        PlayerData.GetInstance().skinId = curPage;
        Close(false, () => 
        {
            UIBase<LoginUI>.GetInstance().UpdateSkin(curPage);
        });
    }

    /// <summary>
    /// Unlocks the page in view according to its record's UnlockType. The coin, login-day and
    /// match-count branches re-check the requirement at press time rather than relying on the page
    /// text. The Money branch only starts an SDK purchase and unlocks nothing itself.
    /// </summary>
    public void UnlockSkin()
    {
        Debug.Log("UnlockSkin " + curPage);
        AudioManager.PlayClick();
        AvatarData data = dataList[curPage];

        int needMoney = data.UnlockNum;
        if (data.UnlockType == "Gold")
        {
            if (PlayerData.GetInstance().gold >= needMoney)
            {
                // Example: gold 500 and UnlockNum 300 leave 200, which is written to the Gold key
                // and to PlayerData.gold before the coin label is refreshed.
                int curMoney = PlayerData.GetInstance().gold - needMoney;
                PlayerPrefs.SetInt("Gold", curMoney);
                PlayerData.GetInstance().gold = curMoney;

                // PlayerData.Init reads this key back, so the unlock survives a restart.
                PlayerPrefs.SetInt("SkinLocked" + curPage, 1);
                PlayerData.GetInstance().isSkinLock[curPage] = 1;

                useBtn.gameObject.SetActive(true);
                unlockBtn.gameObject.SetActive(false);

                UpdateMoney();
                UIBase<LoginUI>.GetInstance().UpdateMoney();

                TipsManager.GetInstance().ShowTips("购买" + data.Name + "成功", 200.0f, 3.0f);
            }
            else
            {
                TipsManager.GetInstance().ShowTips("钻石不足，无法购买",200.0f, 3.0f);
            }
        }
        else if (data.UnlockType == "Money")
        {
            Debug.Log("Need RMB " + needMoney);
            // The purchase request is the JSON form of SdkPayInfo. It uses the record Id as the
            // pay code and the record name as both goods name and description.
            string info = JsonUtility.ToJson(new SdkPayInfo() { num = needMoney, payCode = data.Id.ToString(), goodsName = data.Name, goodsDesc = data.Name });
            Debug.Log(info);
            Sdk.Instance.Buy(info);
        }
        else if (data.UnlockType == "Day")
        {
            int curDay = PlayerData.GetInstance().curLoginDay;
            if (curDay >= data.UnlockNum)
            {
                PlayerPrefs.SetInt("SkinLocked" + curPage, 1);
                PlayerData.GetInstance().isSkinLock[curPage] = 1;

                useBtn.gameObject.SetActive(true);
                unlockBtn.gameObject.SetActive(false);
                TipsManager.GetInstance().ShowTips("领取" + data.Name + "成功", 200.0f, 3.0f);
            }
            else
            {
                TipsManager.GetInstance().ShowTips("还没到可以免费领取的时间哦",200.0f, 3.0f);
            }
        }
        else if (data.UnlockType == "SingleMode")
        {
            int singleModeNum = PlayerData.GetInstance().singleModeNum;
            if (singleModeNum >= data.UnlockNum)
            {
                PlayerPrefs.SetInt("SkinLocked" + curPage, 1);
                PlayerData.GetInstance().isSkinLock[curPage] = 1;

                useBtn.gameObject.SetActive(true);
                unlockBtn.gameObject.SetActive(false);
                TipsManager.GetInstance().ShowTips("领取" + data.Name + "成功", 200.0f, 3.0f);
            }
            else
            {
                TipsManager.GetInstance().ShowTips("要进行10局单人模式才可以领取哦",200.0f, 3.0f);
            }
        }
        else if (data.UnlockType == "LiveMode")
        {
            int liveModeNum = PlayerData.GetInstance().liveModeNum;
            if (liveModeNum >= data.UnlockNum)
            {
                PlayerPrefs.SetInt("SkinLocked" + curPage, 1);
                PlayerData.GetInstance().isSkinLock[curPage] = 1;

                useBtn.gameObject.SetActive(true);
                unlockBtn.gameObject.SetActive(false);
                TipsManager.GetInstance().ShowTips("领取" + data.Name + "成功", 200.0f, 3.0f);
            }
            else
            {
                TipsManager.GetInstance().ShowTips("要进行10局吃鸡模式才可以领取哦",200.0f, 3.0f);
            }
        }
    }

    /// <summary>
    /// Marks skin val as owned in PlayerPrefs and PlayerData, swaps to the use button and shows a
    /// tip named from dataList[val]. val is treated as a list position, the same index space as
    /// curPage.
    /// </summary>
    public void BuySuccess(int val)
    {
        // val id

        PlayerPrefs.SetInt("SkinLocked" + val, 1);
        PlayerData.GetInstance().isSkinLock[val] = 1;

        useBtn.gameObject.SetActive(true);
        unlockBtn.gameObject.SetActive(false);
        AvatarData data = dataList[val];
        TipsManager.GetInstance().ShowTips("解锁" + data.Name + "成功", 200.0f, 3.0f);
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
    /// Copies PlayerData.gold into the header label. The label changes only when this is called, so
    /// callers run it after changing gold.
    /// </summary>
    public void UpdateMoney()
    {
        int money = PlayerData.GetInstance().gold;
        goldText.text = money.ToString();
    }
}
