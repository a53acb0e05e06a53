/*
 * Runs one match. Start builds cumulative spawn probabilities, gathers avatar skins and creates
 * the player and enemies for the selected game mode at distinct random spawn points. Update then
 * runs a ready countdown followed by the round clock and ends the match when time runs out.
 * GameOver applies per-mode rewards and counters through PlayerData and PlayerPrefs and opens end
 * screens, while CheckPlayerNum ends LiveMode matches on the player's death or the last enemy's.
 * Other components reach this manager through the static Instance and register items and holes
 * into its shared lists, which GameUI also reads and reorders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// One enemy prefab with a relative weight; Start fills probability as the running total of
    /// normalized weights, so it serves as an upper bound for a uniform draw.
    /// </summary>
    [System.Serializable]
    public class EnemyConfig
    {
        public GameObject prefab;
        public float weight;
        internal float probability;
    }
    /// <summary>
    /// Enemy weights for an inclusive level range; Start uses the first entry covering level 1.
    /// </summary>
    [System.Serializable]
    public class SpawnWeightConfig
    {
        public int levelMin;
        public int levelMax;
        public EnemyConfig[] enemyConfig;
    }

    /// <summary>
    /// Assigned in Awake, so other scripts can reach it from their own Start onward.
    /// </summary>
    public static LevelManager Instance;
    public bool isGameOver
    {
        get; private set;
    }
    public bool isStart
    {
        get; private set;
    }

    public float oneRoundTime;
    public float readyTime;

    /// <summary>
    /// Seconds left on the round clock at which each alert window begins; a window lasts
    /// lenghtOfAlarmTimeMenuShow whole seconds.
    /// </summary>
    public float firstAlarmTime;
    public float secondAlarmTime;
    public float lenghtOfAlarmTimeMenuShow;
    private bool isShowReady;

    /// <summary>
    /// Last whole-second value seen by Update, so the alert and end checks run when the second
    /// changes rather than every frame.
    /// </summary>
    private int remainingTime;
    /// <summary>
    /// Counts the ready phase first, then is reset to 0 and counts elapsed round time.
    /// </summary>
    float roundTimer;
    private bool isAlarmTimeShow;

    List<string> nameDataList;
    List<string> validAvatarContainer;
    List<string> randomAvatarContainer;

    List<EnemyConfig> enemyPrefabs;
    int Id;
    /// <summary>
    /// Last index of createPositions not yet handed out; GetRandomIndex lowers it by one per call.
    /// </summary>
    int endIndex;
    public List<SpawnWeightConfig> enemySpawnConfig;
    public GameObject playerPrefab;
    public GameObject tornadoPrefab;

    public Transform[] createPositions;
    Transform createPosition;
    public int enemyCount;
    public int deadNum = 0;

    [System.NonSerialized] public List<ItemInfo> elementContainer;
    [System.NonSerialized] public List<PlayerController> holesContainer;
    /// <summary>
    /// Indices into elementContainer queued for RemoveUnusedItem.
    /// </summary>
    [System.NonSerialized] public List<int> removedIndex;

    PlayerController curSelfHole;
    public PlayerController CurSelfHole => curSelfHole;

    /// <summary>
    /// Fixed y used for every spawned hole in place of the spawn point's own height.
    /// </summary>
    public float positionYRaise = 0.01f;
    private List<string> NameCfg;
    public LevelDifficulty gameDifficulty;

    void Awake()
    {
        Instance = this;

        removedIndex = new List<int>();
    }



    void Start()
    {
        // NameCfg is a copy of the configured names, so drawing names without replacement does not
        // shrink the shared config list.
        NameCfg = new List<string>(Singleton<DataManager>.GetInstance().nameData.config_name);

        isStart = false;
        roundTimer = 0;
        isAlarmTimeShow = false;
        // endIndex starts at the last spawn point, so every point is available before any hole is
        // created.
        endIndex = createPositions.Length - 1;
        Id = 1;
        deadNum = 0;

        int level = 1;
        // Level is fixed at 1, so a config covering level 1 must exist; Find returns null
        // otherwise.
        var tmp = enemySpawnConfig.Find(x => level >= x.levelMin && level <= x.levelMax);
        EnemyConfig[] tmpEnemyPropConfig = tmp.enemyConfig;
        enemyPrefabs = new List<EnemyConfig>();
        float totalWeight = 0;
        foreach (var s in tmpEnemyPropConfig)
        {
            enemyPrefabs.Add(s);
            totalWeight += s.weight;
        }
        float tmpWeight = 0;
        // Turns weights into cumulative bounds: weights 1 and 3 give a total of 4 and bounds 0.25
        // and 1.0, so a draw up to 0.25 picks the first prefab and anything above it picks the
        // second.
        foreach (var s in enemyPrefabs)
        {
            s.probability = tmpWeight + s.weight / totalWeight;
            tmpWeight = s.probability;
        }

        validAvatarContainer = new List<string>();
        randomAvatarContainer = new List<string>();
        var rankListData = Singleton<DataManager>.GetInstance().avatarData.AvatarList;
        foreach (var item in rankListData)
        {
            validAvatarContainer.Add(item.SkinRes);
            randomAvatarContainer.Add(item.SkinRes);
        }

        // Each mode sets its round length and difficulty; SingleMode creates only the player, and
        // only LiveMode creates holes that cannot revive.
        switch (Singleton<PlayerData>.GetInstance().gameMode)
        {
            case GameMode.NormalMode:
                oneRoundTime = 150;
                CreatePlayerBlackHole(true);
                CreateEnemies(true);
                gameDifficulty = LevelDifficulty.Easy;
                break;
            case GameMode.LiveMode:
                oneRoundTime = 180;
                CreatePlayerBlackHole(false);
                CreateEnemies(false);
                gameDifficulty = LevelDifficulty.Normal;
                break;
            case GameMode.SingleMode:
                oneRoundTime = 240;
                CreatePlayerBlackHole(true);
                gameDifficulty = LevelDifficulty.Easy;
                break;
            default:
                break;
        }
        
        isShowReady = false;
    }

    void Update()
    {
        if (isGameOver)
            return;

        // roundTimer advances during both phases; only the switch to the started phase resets it.
        roundTimer += Time.deltaTime;
        if (!isStart)
        {
            // The ready countdown is shown once, on the first frame GameUI is open, and its length
            // is readyTime truncated to whole seconds.
            if (!isShowReady && UIBase<GameUI>.GetInstance().isOpen)
            {
                UIBase<GameUI>.GetInstance().ShowReadyTime((int)readyTime);
                isShowReady = true;
            }
            // Once readyTime has passed, the round starts and the timer restarts from 0, so
            // oneRoundTime counts only playing time.
            if (roundTimer >= readyTime)
            {
                roundTimer = 0;
                isStart = true;
                Debug.Log("游戏开始");
                EnemyPositionMonitor.Instance.EnableMonitor = true;
                Handheld.Vibrate();
            }
        }
        else
        {
            // Truncation toward zero keeps the clock at 0 for the first second past oneRoundTime:
            // with oneRoundTime 150, a timer of 150.5 gives 0 and 151.2 gives -1.
            int tmp = (int)(oneRoundTime - roundTimer);
            UIBase<GameUI>.GetInstance().UpdateTimeUI(tmp);

            if (remainingTime != tmp)
            {
                remainingTime = tmp;
                // A window covers remainingTime values from the alarm time down to just above the
                // alarm time minus the show length; with 30 and 3 that is 30, 29 and 28. Only the
                // second alarm shows the on-screen alert, once for each second of its window.
                if (remainingTime <= firstAlarmTime && remainingTime > firstAlarmTime - lenghtOfAlarmTimeMenuShow)
                {
                    isAlarmTimeShow = true;
                    Debug.Log(((int)firstAlarmTime) + "秒倒计时");
                }
                else if (remainingTime <= secondAlarmTime && remainingTime > secondAlarmTime - lenghtOfAlarmTimeMenuShow)
                {
                    isAlarmTimeShow = true;
                    Debug.Log(((int)secondAlarmTime) + "秒倒计时");
                    UIBase<GameUI>.GetInstance().ShowTimeAlerts();
                }
                else
                {
                    if (isAlarmTimeShow)
                    {
                        isAlarmTimeShow = false;
                    }
                    // The round ends on the first whole second below 0, which the earlier example
                    // reaches at a timer of 151.
                    if (remainingTime < 0)
                    {
                        GameOver();
                    }
                }
            }
            
        }
    }

    public void GameOver()
    {
        // The isGameOver guard applies rewards and counters only once across calls from Update and
        // CheckPlayerNum; the flag itself is set after the per-mode work.
        if (isGameOver)
            return;

        switch (Singleton<PlayerData>.GetInstance().gameMode)
        {
            case GameMode.NormalMode:
                UIBase<GameOverUI>.GetInstance().Open();
                break;
            case GameMode.LiveMode:
                UIBase<GameOverUI>.GetInstance().Open();
                // Increments the count of LiveMode matches played, both in PlayerData and in
                // PlayerPrefs under LiveModeNum.
                int livenum = Singleton<PlayerData>.GetInstance().liveModeNum;
                livenum++;
                PlayerPrefs.SetInt("LiveModeNum", livenum);
                Singleton<PlayerData>.GetInstance().liveModeNum = livenum;
                break;
            case GameMode.SingleMode:
                int recordnum = Singleton<PlayerData>.GetInstance().recordScore;
                int curnum = curSelfHole.CurrentExp;
                string tips = string.Empty;
                int jewel = 0;
                // A strictly higher score replaces the stored record and earns 30, and an equal or
                // lower one earns 10; the reward is added to gold and saved in both cases.
                if (curnum > recordnum)
                {
                    jewel = 30;
                    tips = string.Format("恭喜您在单人挑战中打破个人纪录<color=#FF0000>{0}</color>分(<color=#00FF00>当前{1}分</color>)，获得奖励{2}钻石"
                        , recordnum, curnum, jewel);
                    PlayerPrefs.SetInt("RecordScore", curnum);
                    Singleton<PlayerData>.GetInstance().recordScore = curnum;
                }
                else
                {
                    jewel = 10;
                    tips = string.Format("5555，您未能打破个人纪录<color=#FF0000>{0}</color>分(<color=#00FF00>当前{1}分</color>)，获得奖励{2}钻石，请再接再厉"
                        , recordnum, curnum, jewel);
                }
                int goldnum = Singleton<PlayerData>.GetInstance().gold + jewel;
               PlayerPrefs.SetInt("Gold", goldnum);
                Singleton<PlayerData>.GetInstance().gold = goldnum;
                // Both buttons of the message box run this callback, which closes the touch and
                // game UIs and loads the login scene before opening LoginUI.
                Callback callback = () =>
                {
                    UIBase<TouchUI>.GetInstance().Close();
                    UIBase<GameUI>.GetInstance().Close();
                    SceneLoader.LoadSceneAsync("Level/Login", () => { UIBase<LoginUI>.GetInstance().Open(); });
                };
                Singleton<TipsManager>.GetInstance().ShowMessageBox(string.Empty, tips, callback, callback);

                int singlenum = Singleton<PlayerData>.GetInstance().singleModeNum;
                singlenum++;
                PlayerPrefs.SetInt("SingleModeNum", singlenum);
                Singleton<PlayerData>.GetInstance().singleModeNum = singlenum;

                SdkAdInfo adinfo = new SdkAdInfo()
                {
                    adType = 2,
                    jewelNum = 0,
                    funcName = string.Empty
                };
                string json = JsonUtility.ToJson(adinfo);
                Sdk.Instance.ShowAd(json);
                break;
            default:
                UIBase<GameOverUI>.GetInstance().Open();
                break;
        }
        isGameOver = true;
        Debug.Log("游戏结束");
        Handheld.Vibrate();

        int commentReward = Singleton<PlayerData>.GetInstance().commentReward;
        bool isAlert = Singleton<PlayerData>.GetInstance().isPopupComment;
        // The comment prompt opens only when commentReward is 0 and the popup flag is not set.
        if (commentReward == 0 && !isAlert)
        {
            Sdk.Instance.JumpToJudge();
        }
    }

    public void CheckPlayerNum()
    {
        // Called for each death; only LiveMode reacts.
        if (Singleton<PlayerData>.GetInstance().gameMode == GameMode.LiveMode)
        {
            // deadNum and the survivor display keep updating after the match has ended, because
            // they change before the isGameOver check.
            deadNum++;
            UIBase<GameUI>.GetInstance().UpdateLiveNum();

            if (isGameOver)
                return;
            if (curSelfHole.IsDead)
            {
                GameOver();

                // The shown rank is the survivor count plus one: with enemyCount 9 and the player
                // as the fourth death, 6 remain and the player is shown as 7th.
                int curnum = enemyCount + 1 - deadNum;
                string tips = string.Format("5555，您未能闯入决赛圈(<color=#00FF00>当前第{0}名</color>)"
                        , curnum + 1);
                Singleton<TipsManager>.GetInstance().ShowMessageBox("失败", tips, null, null);

                SdkAdInfo adinfo = new SdkAdInfo()
                {
                    adType = 2,
                    jewelNum = 0,
                    funcName = string.Empty
                };
                string json = JsonUtility.ToJson(adinfo);
                Sdk.Instance.ShowAd(json);
            }
            else
            {
                // Every enemy has died while the player is alive, so the player is the last
                // survivor and gets a bonus of 30 added to gold.
                if (deadNum == enemyCount)
                {
                    GameOver();

                    int jewel = 30;
                    string tips = string.Format("大吉大利，今晚吃鸡，恭喜您个人排名第一，额外获得奖励{0}钻石"
                            , jewel);
                    int goldnum = Singleton<PlayerData>.GetInstance().gold + jewel;
                    PlayerPrefs.SetInt("Gold", goldnum);
                    Singleton<PlayerData>.GetInstance().gold = goldnum;
                    Singleton<TipsManager>.GetInstance().ShowMessageBox("胜利", tips, null, null);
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
    }

    void CreatePlayerBlackHole(bool canRevive)
    {
        // GetRandomIndex must run first because it sets the createPosition field read next; the
        // local of the same name shadows that field.
        GetRandomIndex();
        Vector3 createPosition = this.createPosition.position;
        float positionY = positionYRaise;
        Vector3 tmpPosition = new Vector3(createPosition.x, positionY, createPosition.z);
        GameObject item = Instantiate(playerPrefab, tmpPosition, Quaternion.identity);
        PlayerController newBlackHole = item.GetComponent<PlayerController>();

        newBlackHole.playerName = Singleton<PlayerData>.GetInstance().showName;
        newBlackHole.isCanRevive = canRevive;
        // Taking the player's name out of the pool keeps enemies from drawing the same name.
        NameCfg.Remove(newBlackHole.playerName);
        newBlackHole.currentSkin = Singleton<PlayerData>.GetInstance().skinId;
        int initLevel = 1;
        // StartMode picks the starting level: Normal 1, Perfect 2, Dream 3; any other value keeps
        // 1.
        switch (Singleton<PlayerData>.GetInstance().startMode)
        {
            case StartMode.Normal:
                initLevel = 1;
                break;
            case StartMode.Perfect:
                initLevel = 2;
                break;
            case StartMode.Dream:
                initLevel = 3;
                break;
        }
        newBlackHole.currentLevel = initLevel;
        newBlackHole.isPlayer = true;
        EnemyPositionMonitor.Instance.centerTarget = newBlackHole.transform;
        int rot = Random.Range(0, 4); // 0 - 3
        // Integer Random.Range excludes its upper bound, so the facing is 0, 90, 180 or 270
        // degrees.
        newBlackHole.transform.rotation = Quaternion.Euler(0, rot * 90, 0);
        curSelfHole = newBlackHole;

        // Registers the player with GameUI at rank 1 with zero score; GameUI uses this name to
        // find the self entry.
        UIBase<GameUI>.GetInstance().SetSelfInfo(item.GetComponent<PlayerController>().playerName, 1);
        UIBase<GameUI>.GetInstance().AddPlayerInfo(item.GetComponent<PlayerController>().playerName);
    }

    public void CreateEnemies(bool canRevive)
    {

        // Each enemy takes a spawn point through GetRandomIndex, so createPositions needs at least
        // enemyCount + 1 entries once the player has taken one.
        for (int i = 0; i < enemyCount; i++)
        {
            var enemyName = GetRandomName();
            float proportion = Random.Range(0.00f, 1.00f);
            // Picks the first prefab whose cumulative bound reaches the draw; if float rounding
            // leaves every bound below the draw, Find returns null and the last prefab is used.
            var enemyPrefab = (enemyPrefabs.Find(x => proportion <= x.probability) ?? enemyPrefabs[enemyPrefabs.Count - 1]).prefab;
            CreateEnemyBlackHole(GetRandomIndex(), enemyPrefab, enemyName, canRevive);
        }
    }

    void CreateEnemyBlackHole(int index, GameObject prefab, string enemyName, bool canRevive)
    {
        // The position comes from the createPosition field set by the GetRandomIndex call made
        // just before this method in CreateEnemies.
        Vector3 createPosition = this.createPosition.position;
        float positionY = positionYRaise;
        Vector3 tmpPosition = new Vector3(createPosition.x, positionY, createPosition.z);
        GameObject item = Instantiate(prefab, tmpPosition, Quaternion.identity);
        BaseRobot newBlackHole = item.GetComponent<BaseRobot>();

        newBlackHole.playerName = enemyName;
        newBlackHole.isCanRevive = canRevive;
        // The skin is a random index below the number of avatar entries.
        newBlackHole.currentSkin = Random.Range(0, randomAvatarContainer.Count);
        UIBase<GameUI>.GetInstance().AddPlayerInfo(item.GetComponent<BaseRobot>().playerName);
    }

    int GetRandomIndex()
    {
        // Partial shuffle: a point is picked from the unused range 0..endIndex, swapped to
        // endIndex and excluded by decrementing endIndex, so no point is used twice. With four
        // points and a pick of 1, points 1 and 3 swap and the range becomes 0..2. The returned
        // value is the pre-swap index, which now holds a different point; the chosen one is stored
        // in createPosition.
        int randomIndex = Random.Range(0, endIndex + 1);
        Transform tmpTransform = createPositions[randomIndex];
        createPositions[randomIndex] = createPositions[endIndex];
        createPositions[endIndex] = tmpTransform;
        createPosition = tmpTransform;
        endIndex--;
        return randomIndex;
    }

    string GetRandomName()
    {
        if (Singleton<DataManager>.GetInstance().nameData == null)
            return "Debug Name";
        // Names are drawn without replacement, so each call removes the drawn name from NameCfg.
        int randomIndex = Random.Range(0, this.NameCfg.Count);
        string result = this.NameCfg[randomIndex];
        this.NameCfg.RemoveAt(randomIndex);
        return result;
    }

    string GetRandomAvatar()
    {
        // When every avatar has been drawn, the pool is refilled from the full list, so avatars
        // repeat only after a full cycle.
        if (randomAvatarContainer.Count == 0)
        {
            randomAvatarContainer.AddRange(validAvatarContainer);
        }
        int randomIndex = Random.Range(0, randomAvatarContainer.Count);
        string result = randomAvatarContainer[randomIndex];
        randomAvatarContainer.RemoveAt(randomIndex);
        return result;
    }

    public void RegisterElement(ItemInfo target)
    {
        // The lists are created lazily by the first register call, so the matching unregister
        // methods need a prior register.
        if (elementContainer == null)
        {
            elementContainer = new List<ItemInfo>();
        }
        elementContainer.Add(target);
    }
    public void UnregisterElement(ItemInfo target)
    {
        elementContainer.Remove(target);
    }
    public void RegisterHole(PlayerController target)
    {
        if (holesContainer == null)
        {
            holesContainer = new List<PlayerController>();
        }
        holesContainer.Add(target);
    }

    public void UnregisterHole(PlayerController target)
    {
        holesContainer.Remove(target);
    }



    public void RemoveUnusedItem()
    { 
        int itemCount = removedIndex.Count;
        // Removes from the last queued index to the first, so when indices were queued in
        // ascending order each removal leaves the earlier ones pointing at the same items; queued
        // 2 and 5 remove 5, then 2.
        for (int i = itemCount - 1; i >= 0; i--)
        {
            elementContainer.RemoveAt(removedIndex[i]);
        }
        removedIndex.Clear();
    }
}
