/*
 * Drives the in-match HUD: OnStart looks up every widget under Panel once and shows the
 * live-count, record or ranking panel depending on the game mode, after which outside callers such
 * as LevelManager push time, deaths and spawned players into it. Player entries are kept by name
 * in playersDictionary, while the on-screen ranking is rebuilt from LevelManager.holesContainer.
 * Timed effects such as the ready countdown, the death countdown and the time alert run as
 * coroutines on the GameMain host, and the level-up banner is animated with DOTween.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : UIBase<GameUI>
{
    RectTransform panel;
    RectTransform rankBg;
    RectTransform liveBg;
    RectTransform recordBg;
    RectTransform lvUpBg;

    public Dictionary<string, PlayerInfoModel> playersDictionary = new Dictionary<string, PlayerInfoModel>();
    string PlayerName;
    int PlayerRank;
    int PlayerScore;

    /// <summary>
    /// Five ranking rows, column 0 holding the name Text and column 1 the score Text; OnStart fills
    /// row i from child i of RankBg/PlayePanel, so the prefab's child order is the display order of
    /// ranks 1 to 5.
    /// </summary>
    Text[,] mRankTexts = new Text[5, 2]; 
    private Transform mSelfTf;
    private RectTransform mTimeAlerts;
    private Image mDieAlert;

    private Text mTimeText;
    private Text mEatNum;

    private RectTransform readyAlert;
    private Image readyFloor;
    private Image readyNum;
    private Text readyText;

    private Text liveNum;
    private Text recordNum;
    private Text curRecordNum;
    private Image lvUpPic;

    public GameUI()
    {
        mName = "GameUI";
    }

    public override void OnStart()
    {
        Debug.Log("GameUI OnStart");
        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        rankBg = panel.Find("RankBg").GetComponent<RectTransform>();
        liveBg = panel.Find("LiveBg").GetComponent<RectTransform>();
        recordBg = panel.Find("RecordBg").GetComponent<RectTransform>();
        liveNum = panel.Find("LiveBg/num").GetComponent<Text>();
        recordNum = panel.Find("RecordBg/num1").GetComponent<Text>();
        curRecordNum = panel.Find("RecordBg/num2").GetComponent<Text>();
        lvUpBg = panel.Find("LvUpBg").GetComponent<RectTransform>();
        lvUpPic = panel.Find("LvUpBg/bg").GetComponent<Image>();
        lvUpBg.gameObject.SetActive(false);

        Button pauseBt = panel.Find("pauseBtn").GetComponent<Button>();
        pauseBt.onClick.AddListener(PauseGame);

        mTimeText = panel.Find("TimeText").GetComponent<Text>();
        mDieAlert = panel.Find("DieAlert/DieAlertImage").GetComponent<Image>();
        mEatNum = panel.Find("EatNum").GetComponent<Text>();
        mTimeAlerts = panel.Find("TimeAlerts").GetComponent<RectTransform>();
        mTimeAlerts.gameObject.SetActive(false);

        readyAlert = panel.Find("ReadyAlert").GetComponent<RectTransform>();
        readyFloor = panel.Find("ReadyAlert/diban").GetComponent<Image>();
        readyNum = panel.Find("ReadyAlert/num").GetComponent<Image>();
        readyText = panel.Find("ReadyAlert/bg/Text").GetComponent<Text>();
        readyAlert.gameObject.SetActive(false);

        RectTransform mPlayerPanel = panel.Find("RankBg/PlayePanel").GetComponent<RectTransform>();
        if (mPlayerPanel != null)
        {
            for (int i = 0; i < mPlayerPanel.childCount; i++)
            {
                mRankTexts[i, 0] = mPlayerPanel.GetChild(i).Find("Name").GetComponent<Text>();
                mRankTexts[i, 1] = mPlayerPanel.GetChild(i).Find("Score").GetComponent<Text>();
            }
        }

        mSelfTf = panel.Find("RankBg/SelfPanel");

        UpdateEatNumUI(0);

        // Only one of the three info panels stays visible: LiveMode shows survivors, SingleMode
        // shows the best and current score, and every other mode shows the ranking.
        if (Singleton<PlayerData>.GetInstance().gameMode == GameMode.LiveMode)
        {
            liveBg.gameObject.SetActive(true);
            rankBg.gameObject.SetActive(false);
            recordBg.gameObject.SetActive(false);
            UpdateLiveNum();
        }
        else if (Singleton<PlayerData>.GetInstance().gameMode == GameMode.SingleMode)
        {
            liveBg.gameObject.SetActive(false);
            rankBg.gameObject.SetActive(false);
            recordBg.gameObject.SetActive(true);
            UpdateRecordNum();
        }
        else
        {
            liveBg.gameObject.SetActive(false);
            rankBg.gameObject.SetActive(true);
            recordBg.gameObject.SetActive(false);
            //更新场上数据面板
            UpdateSelfUI(PlayerName, 1);
            UpdateRankUI();
        }

        AudioManager.GetInstance().PlayBGM("Assets/Art/Sound/game_bgm.mp3");
    }

    public override void OnDestory()
    {
    }

    public void UpdateLiveNum()
    {
        // Survivors are all enemies plus the player minus the dead; with enemyCount 9 and deadNum
        // 3 it shows 7.
        int num = LevelManager.Instance.enemyCount + 1 - LevelManager.Instance.deadNum;
        liveNum.text = num.ToString();
    }

    public void UpdateRecordNum()
    {
        int record = Singleton<PlayerData>.GetInstance().recordScore;
        int curnum = LevelManager.Instance.CurSelfHole.CurrentExp;
        recordNum.text = record.ToString();
        curRecordNum.text = curnum.ToString();
    }

    public void UpdateTimeUI(int t)
    {
        // Negative times are clamped to 0 because LevelManager passes -1 on the frame that ends
        // the round.
        t = t < 0 ? 0 : t;
        System.TimeSpan timespan = new System.TimeSpan(0, 0, t);
        // Only the Minutes and Seconds components are printed, so 125 becomes 02:05, while 3700
        // gives 01:40 because the hours are dropped.
        mTimeText.text = string.Format("{0:00}:{1:00}", timespan.Minutes, timespan.Seconds);
    }

    public void UpdateSelfUI(string name = null, int rank = 0, int score = 0)
    {
        mSelfTf.Find("Rank").GetComponent<Text>().text = rank.ToString();
        mSelfTf.Find("Name").GetComponent<Text>().text = name;
        mSelfTf.Find("Score").GetComponent<Text>().text = score.ToString();
    }

    public void UpdateRankUI()
    {
        // Sorts LevelManager's shared holesContainer in place, highest CurrentExp first, by
        // negating the ascending comparison; exps 10, 30, 20 become 30, 20, 10. Any other code
        // that indexes holesContainer sees this new order.
        LevelManager.Instance.holesContainer.Sort((PlayerController a, PlayerController b) => -a.CurrentExp.CompareTo(b.CurrentExp));
        List<PlayerController> rankList = LevelManager.Instance.holesContainer;

        // Fills at most five rows; when fewer players exist, the remaining rows keep whatever text
        // they last showed.
        for (int i = 0; i < 5; i++)
        {
            if (rankList.Count <= i)
            {
                continue;
            }
            mRankTexts[i, 0].text = rankList[i].playerName;
            mRankTexts[i, 1].text = rankList[i].CurrentExp.ToString();
        }
        // The self row is matched by PlayerName, and its rank is the 1-based position in the
        // sorted list, so the player with the second-highest exp is shown as 2.
        PlayerController playerHole = rankList.Find(a => a.playerName == PlayerName);
        UpdateSelfUI(PlayerName, 1 + rankList.IndexOf(playerHole), playerHole.CurrentExp);
    }

    public void PauseGame()
    {
        AudioManager.PlayClick();
        UIBase<PauseUI>.GetInstance().Open();
        // Requests an ad by passing a JsonUtility-serialized SdkAdInfo to the Sdk; DoShowReady and
        // LevelManager build the same adType 2 payload.
        SdkAdInfo adinfo = new SdkAdInfo()
        {
            adType = 2,
            jewelNum = 0,
            funcName = string.Empty
        };
        string json = JsonUtility.ToJson(adinfo);
        Sdk.Instance.ShowAd(json);
    }

    public void ShowLevelUp()
    {
        lvUpBg.gameObject.SetActive(true);
        // The banner starts at five times its size and shrinks to twice its size over 1.5 seconds;
        // the delayed call hides it half a second after the tween ends.
        lvUpPic.rectTransform.localScale = Vector3.one * 5;
        lvUpPic.rectTransform.DOScale(Vector3.one * 2, 1.5f).SetEase(Ease.OutCubic);
        DOVirtual.DelayedCall(2, () => { lvUpBg.gameObject.SetActive(false); });
    }

    public void LoadFinish()
    { 

    }

    /// <summary>
    /// Stores the local player's name, which UpdateSelfInfo, UpdatePlayerInfo and UpdateRankUI use
    /// as the key for the self entry.
    /// </summary>
    public void SetSelfInfo(string name, int rank, int score = 0)
    {
        PlayerName = name;
        PlayerRank = rank;
        PlayerScore = score;
    }

    public void UpdateSelfInfo()
    {
        // PlayerName must already be a key of playersDictionary, because the indexer throws for a
        // missing key.
        PlayerRank = playersDictionary[PlayerName].RankNumber;
        PlayerScore = playersDictionary[PlayerName].Score;
    }

    /// <summary>
    /// Assigning through the indexer means a repeated name replaces the earlier entry instead of
    /// throwing.
    /// </summary>
    public void AddPlayerInfo(string playerName, int rank = 1, int score = 0)
    {
        PlayerInfoModel model = new PlayerInfoModel();
        model.PlayerName = playerName;
        model.RankNumber = rank;
        model.Score = score;
        playersDictionary[playerName] = model;
    }

    public void RemovePlayerInfo(string playerName)
    {
        playersDictionary.Remove(playerName);
    }

    /// <summary>
    /// Adds score as a delta to the named entry and ignores names that were never added. The
    /// on-screen ranking is then rebuilt from holesContainer's CurrentExp values, not from these
    /// dictionary scores.
    /// </summary>
    public void UpdatePlayerInfo(string playerName, int score)
    {
        PlayerInfoModel model;
        if (playersDictionary.TryGetValue(playerName, out model))
        {
            model.Score += score;
            UpdateSelfInfo();
            if (playerName == PlayerName)
            {
                PlayerScore = model.Score;
            }
            UpdateRankUI();
        }
    }

    public void UpdateEatNumUI(int num)
    {
        mEatNum.text = num.ToString();
    }

    public void ShowTimeAlerts()
    {
        GameMain.Get().StartCoroutine(DoTimeAlerts());
    }

    IEnumerator DoTimeAlerts()
    {
        mTimeAlerts.gameObject.SetActive(true);
        yield return new WaitForSeconds(3);
        mTimeAlerts.gameObject.SetActive(false);
    }

    public void ShowDieAlert(int count)
    {
        GameMain.Get().StartCoroutine(DoShowDieAlert(count));
    }

    IEnumerator DoShowDieAlert(int count)
    {
        WaitForSeconds wt = new WaitForSeconds(1);
        mDieAlert.transform.parent.gameObject.SetActive(true);

        string path = "Assets/Art/UI/Common/num{0}.png";
        // Counts down from count to 0 inclusive, one image per second, so a count of 3 shows 3, 2,
        // 1, 0 over four seconds; a single WaitForSeconds instance is reused for every step.
        for (int i = count; i >= 0; i--)
        {
            mDieAlert.sprite = Singleton<ResourceHelper>.GetInstance().Load<Sprite>(string.Format(path, i));
            mDieAlert.SetNativeSize();
            yield return wt;
        }

        mDieAlert.transform.parent.gameObject.SetActive(false);
    }

    public void ShowReadyTime(int t)
    {
        GameMain.Get().StartCoroutine(DoShowReady(t));

        string modeName = string.Empty;
        // The title is chosen by game mode, and modes outside the three listed get an empty title.
        switch (Singleton<PlayerData>.GetInstance().gameMode)
        {
            case GameMode.NormalMode:
                modeName = "超级大乱斗";
                break;
            case GameMode.LiveMode:
                modeName = "绝地求生";
                break;
            case GameMode.SingleMode:
                modeName = "单人极限挑战";
                break;
            default:
                modeName = string.Empty;
                break;
        }
        readyText.text = modeName;
    }

    IEnumerator DoShowReady(int t)
    {
        readyAlert.gameObject.SetActive(true);

        // Shows t, t-1 and so on down to 1 for one second each, so a t of 3 lasts three seconds,
        // while a t of 0 or less hides the alert within the same frame.
        while (t > 0)
        {
            readyFloor.rectTransform.localScale = Vector3.one;
            readyFloor.rectTransform.DOScale(Vector3.one * 2, 1).SetEase(Ease.OutCubic);

            string path = "Assets/Art/UI/Common/num{0}.png";
            readyNum.sprite = Singleton<ResourceHelper>.GetInstance().Load<Sprite>(string.Format(path, t));
            yield return new WaitForSeconds(1);
            t--;
        }

        readyAlert.gameObject.SetActive(false);

        // In SingleMode an ad request follows the countdown, using the same payload as PauseGame.
        if (Singleton<PlayerData>.GetInstance().gameMode == GameMode.SingleMode)
        {
            SdkAdInfo adinfo = new SdkAdInfo()
            {
                adType = 2,
                jewelNum = 0,
                funcName = string.Empty
            };
            string json = JsonUtility.ToJson(adinfo);
            Sdk.Instance.ShowAd(json);
        }
    }
}
