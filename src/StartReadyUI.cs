/*
 * Pre-match setup where the player picks one of three opening modes and up to two boosts, each
 * priced in gold. Choices live only in curSelectPage and the two buff flags. Whenever a paid
 * choice is made, CheckMoney totals the whole selection against the balance, and the choice is
 * rolled back if the total is too high. StartGame totals again, deducts the gold, passes the mode
 * and a boost bitmask to PlayerData, then closes and asks LoginUI to start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StartReadyUI : UIBase<StartReadyUI>
{
    private RectTransform panel;
    private Toggle toggle1;
    private Toggle toggle2;
    /// <summary>
    /// Integer value of the selected StartMode. It is also the index of the mode button whose check
    /// mark is shown.
    /// </summary>
    private int curSelectPage;
    private Button[] selBtn = new Button[3];
    private Image[] selPic = new Image[3];
    private bool isSelectBuff1;
    private bool isSelectBuff2;

    /// <summary>
    /// Gold price of mode 1; modes 0 and 2 add nothing to the total.
    /// </summary>
    private int pageCost1 = 30;

    private int buffCost1 = 30;
    private int buffCost2 = 50;

    public StartReadyUI()
    {
        mName = "StartReadyUI";
    }
    public override void OnStart()
    {
        Debug.Log("StartReadyUI OnStart");
        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        panel.Find("exitBtn").GetComponent<Button>().onClick.AddListener(CloseSelf);
        panel.Find("startBtn").GetComponent<Button>().onClick.AddListener(StartGame);

        for (int i = 0; i < 3; i++)
        {
            selBtn[i] = panel.Find("btn" + (i + 1)).GetComponent<Button>();
            selPic[i] = selBtn[i].transform.Find("gou").GetComponent<Image>();

            // A copy of i so each lambda keeps its own button index. Capturing i itself would give
            // every handler the value 3 once the loop ends.
            int idx = i;
            selBtn[i].onClick.AddListener(() =>
            {
                SelectStartMode(idx);
            });
        }
        SelectStartMode(0);

        toggle1 = panel.Find("Toggle1").GetComponent<Toggle>();
        toggle2 = panel.Find("Toggle2").GetComponent<Toggle>();

        // Both toggles are cleared before their listeners are attached, so this reset never runs
        // SelectBuff.
        toggle1.isOn = false;
        toggle2.isOn = false;

        toggle1.onValueChanged.AddListener((x) => {
            SelectBuff(1);
        });
        toggle2.onValueChanged.AddListener((x) =>
        {
            SelectBuff(2);
        });

        isSelectBuff1 = false;
        isSelectBuff2 = false;
    }

    public override void OnDestory()
    {
    }
    /// <summary>
    /// 判断钱是否足够
    /// </summary>
    /// <returns></returns>
    private bool CheckMoney()
    {
        // Totals every current choice. For example, mode 1 with both boosts costs 30 + 30 + 50 =
        // 110, so a balance of 100 fails.
        int needgold = 0;
        needgold += curSelectPage == 1 ? pageCost1 : 0;
        needgold += isSelectBuff1 ? buffCost1 : 0;
        needgold += isSelectBuff2 ? buffCost2 : 0;
        return PlayerData.GetInstance().gold >= needgold;
    }
    /// <summary>
    /// 选择道具Buff
    /// </summary>
    public void SelectBuff(int val)
    {
        Debug.Log("SelectBuff " + val);
        AudioManager.PlayClick();
        if (val == 1)
        {
            // The flag is taken from the toggle first, so CheckMoney counts this boost in the
            // total.
            isSelectBuff1 = toggle1.isOn;
            // @help 判断钱是否足够
            if (isSelectBuff1 && !CheckMoney())
            {
                // reset
                isSelectBuff1 = false;
                // Clearing isOn raises onValueChanged again. That re-enters SelectBuff with the
                // toggle off, which only leaves the flag false.
                toggle1.isOn = false;
                TipsManager.GetInstance().ShowTips("钻石不足，不能使用【寻如疾风】", 200.0f, 3.0f);
            }
        }
        else if (val == 2)
        {
            isSelectBuff2 = toggle2.isOn;
            // @help 判断钱是否足够
            if (isSelectBuff2 && !CheckMoney())
            {
                // reset
                isSelectBuff2 = false;
                toggle2.isOn = false;
                TipsManager.GetInstance().ShowTips("钻石不足，不能使用【福星高照】",200.0f, 3.0f);
            }
        }
    }

    /// <summary>
    /// 选择开局模式
    /// </summary>
    public void SelectStartMode(int sel)
    {
        Debug.Log("SelectStartMode " + sel);
        AudioManager.PlayClick();
        switch (sel)
        {
            case 0:
                OnSelectStartMode(StartMode.Normal);
                break;
            case 1:

                // @help 判断钱是否足够
                int oldMode = curSelectPage;
                // Set to 1 before the check so CheckMoney includes the mode's price. It is
                // restored to the previous mode if the total is unaffordable.
                curSelectPage = 1;

                if (!CheckMoney())
                {
                    TipsManager.GetInstance().ShowTips("钻石不足，不能开启完美开局", 200.0f, 3.0f);
                    curSelectPage = oldMode;
                }
                else
                {
                    OnSelectStartMode(StartMode.Perfect);
                }
                break;
            case 2:
                // 观看视频获得开局模式id=2 funcName为回调
                string info = JsonUtility.ToJson(new SdkAdInfo() { adType=2, jewelNum=0, funcName="OnGetDreamModeReward" });
                // Mode 2 leaves the selection unchanged here. It only asks the SDK to show an ad,
                // passing the name of a reward handler.
                Sdk.Instance.ShowAd(info);
                break;
        }
    }

    public void OnSelectStartMode(StartMode mode)
    {
        // Because of this cast, StartMode's numbering must match the button order. CheckMoney and
        // StartGame treat value 1 as the paid mode.
        curSelectPage = (int)mode;
        for (int i = 0; i < 3; i++)
        {
            bool value = (i == curSelectPage);
            selPic[i].gameObject.SetActive(value);
        }
    }

    public void StartGame()
    {
        int hasMoney = PlayerData.GetInstance().gold;
        int needgold = 0;
        // Same total as CheckMoney, computed again so the deduction matches the choices in effect
        // at the moment of starting.
        needgold += curSelectPage == 1 ? pageCost1 : 0;
        needgold += isSelectBuff1 ? buffCost1 : 0;
        needgold += isSelectBuff2 ? buffCost2 : 0;
        if (hasMoney < needgold)
        {
            TipsManager.GetInstance().ShowTips("钻石不足哦，亲", 200.0f, 3.0f);
            return;
        }

        // Gold is deducted and saved before the mode is recorded and the screen closes.
        int curMoney = PlayerData.GetInstance().gold - needgold;
        PlayerPrefs.SetInt("Gold", curMoney);
        PlayerData.GetInstance().gold = curMoney;

        PlayerData.GetInstance().startMode = (StartMode)curSelectPage;
        // hasBuff is a bitmask: 1 for the first boost and 2 for the second. Both together give 3,
        // and none gives 0.
        PlayerData.GetInstance().hasBuff = 0;
        if (isSelectBuff1)
        {
            PlayerData.GetInstance().hasBuff |= 1;
        }
        if (isSelectBuff2)
        {
            PlayerData.GetInstance().hasBuff |= 2;
        }
        Close();
        UIBase<LoginUI>.GetInstance().StartGame();
    }

    public void CloseSelf()
    {
        AudioManager.PlayClick();
        Close();
    }
}
