/*
 * End-of-round result dialog. OnStart wires the two buttons and fills the ranking rows from
 * LevelManager's hole list, and it remembers the local player's currency reward. Claiming adds
 * that reward to gold and returns to the login scene. The double option instead opens AdOnlineUI
 * with four times the reward and a callback name.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverUI : UIBase<GameOverUI>
{
    private RectTransform panel;
    private RectTransform mRankPanel;
    /// <summary>
    /// Reward for the local player's rank. It is reset in OnStart and set only while the player's
    /// row is filled, so it stays 0 when the player has no row or no reward entry.
    /// </summary>
    private int rewardNum;

    public GameOverUI()
    {
        mName = "GameOverUI";
    }

    public override void OnStart()
    {
        Debug.Log("GameOverUI OnStart");
        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        panel.Find("bg/sureBtn").GetComponent<Button>().onClick.AddListener(OnSure);
        panel.Find("bg/doubleBtn").GetComponent<Button>().onClick.AddListener(OnSelectDouble);
        mRankPanel = panel.Find("bg/RankPanel").GetComponent<RectTransform>();
        rewardNum = 0;
        UpdatePlayerRank();
    }


    public override void OnDestory()
    {

    }

    public void LoadFinish()
    {
        UIBase<LoginUI>.GetInstance().Open();
    }

    public void CloseSelf()
    {
        UIBase<TouchUI>.GetInstance().Close();
        UIBase<GameUI>.GetInstance().Close();
        Close();
        // TouchUI and GameUI close before this dialog does, and LoginUI opens only after the login
        // scene finishes loading.
        SceneLoader.LoadSceneAsync("Level/Login", LoadFinish);
    }

    /// <summary>
    /// 直接领取
    /// </summary>
    public void OnSure()
    {
        AudioManager.PlayClick();
        // Gold is written both to PlayerPrefs under "Gold" and to the in-memory PlayerData so the
        // two agree; for example, 120 gold plus a reward of 30 stores 150.
        int newCurrency = Singleton<PlayerData>.GetInstance().gold + rewardNum;
        PlayerPrefs.SetInt("Gold", newCurrency);
        Singleton<PlayerData>.GetInstance().gold = newCurrency;
        CloseSelf();
    }

    /// <summary>
    /// 点击双倍领取
    /// </summary>
    public void OnSelectDouble()
    {
        AudioManager.PlayClick();
        UIBase<AdOnlineUI>.GetInstance().showType = 3;
        // A reward of 50 shows 200 in the ad dialog.
        UIBase<AdOnlineUI>.GetInstance().jewelNum = rewardNum*4;
        UIBase<AdOnlineUI>.GetInstance().funcName = "OnGetGameOverDoubleReward";
        UIBase<AdOnlineUI>.GetInstance().Open();
    }

    /// <summary>
    /// 更新玩家排名界面（根据玩家排名显示不同奖励和提示当前玩家的奖励）
    /// </summary>
    public void UpdatePlayerRank()
    {
        var controllers = LevelManager.Instance.holesContainer;
        if (controllers == null)
        {
            return;
        }
        // Sorts the shared list in place by CurrentExp, highest first, so row i holds rank i + 1,
        // and every other reader of holesContainer sees the new order.
        LevelManager.Instance.holesContainer.Sort((PlayerController a, PlayerController b)=>
        {
            return -a.CurrentExp.CompareTo(b.CurrentExp);
        });
        
        for (int i = 0; i < controllers.Count; i++)
        {
            
            var c = mRankPanel.GetChild(i);
            if (c==null)
            {
                continue;
            }
            c.Find("Name").GetComponent<Text>().text = controllers[i].playerName;
            var rewardData = DataManager.GetInstance().GetRewardData(i + 1);
            if (rewardData == null)
            {
                c.Find("Score").GetComponent<Text>().text = "0";
            }
            else
            {
                c.Find("Score").GetComponent<Text>().text = rewardData.CurrencyReward.ToString();
            }
            var kuang = c.Find("kuang").GetComponent<Image>();
            kuang.gameObject.SetActive(false);
            // Only the player's row gets the highlight frame and sets rewardNum; the frame is
            // hidden first so reused rows start cleared.
            if (controllers[i].isPlayer)
            {
                kuang.gameObject.SetActive(true);
                rewardNum = rewardData == null ? 0 : rewardData.CurrencyReward;
            }
        }
    }
}
