/*
 * Loads the game's static configuration from JSON text assets under Resources/Data into six
 * containers, then serves lookups by level, rank or day. Init must run before any getter, because
 * every getter reads a container that only LoadData fills. Each getter scans its list in order and
 * returns the first entry whose key matches, or null when the list is null or nothing matches.
 */
using UnityEngine;

public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// NonSerialized keeps these loaded containers out of this singleton's own serialization; only
    /// LoadData fills them.
    /// </summary>
    [System.NonSerialized]
    public NameDataContainer nameData;
    [System.NonSerialized]
    public AvatarDataContainer avatarData;
    [System.NonSerialized]
    public PlayerLevelDataContainer playerLevelData;
    [System.NonSerialized]
    public GameRewardDataContainer rewardData;
    [System.NonSerialized]
    public SignInDataContainer signRewardData;
    [System.NonSerialized]
    public HoleDataContainer HoleDataContainer;

    public void Init()
    {
        LoadData();
    }

    public void LoadData()
    {
        //读取名字数据
        var nameAsset = Resources.Load<TextAsset>("Data/NameData").ToString();
        nameData = JsonUtility.FromJson<NameDataContainer>(nameAsset);
        //读取皮肤数据
        var avatarAsset = Resources.Load<TextAsset>("Data/AvatarData").ToString();
        avatarData = JsonUtility.FromJson<AvatarDataContainer>(avatarAsset);
        //Level数据
        var playerLevelDataAsset = Resources.Load<TextAsset>("Data/PlayerLevelData").ToString();
        playerLevelData = JsonUtility.FromJson<PlayerLevelDataContainer>(playerLevelDataAsset);
        //奖励数据
        var rewardDataAsset = Resources.Load<TextAsset>("Data/GameRewardData").ToString();
        rewardData = JsonUtility.FromJson<GameRewardDataContainer>(rewardDataAsset);
        //签到奖励数据
        var signRewardDataAsset = Resources.Load<TextAsset>("Data/SignInRewardData").ToString();
        signRewardData = JsonUtility.FromJson<SignInDataContainer>(signRewardDataAsset);
        //Hole数据
        var holeDataAsset = Resources.Load<TextAsset>("Data/HoleData").ToString();
        HoleDataContainer = JsonUtility.FromJson<HoleDataContainer>(holeDataAsset);
    }

    /// <summary>
    /// 获取对应等级的Hole配置
    /// </summary>
    public HoleData GetHoleData(int level)
    {
        // PlayerController calls this with currentLevel + 1 to learn whether a higher level
        // exists; a null result stops any further level-ups.
        var holeConfig = HoleDataContainer.HoleItems;
        if (holeConfig == null)
        {
            return null;
        }
        for (int i = 0; i < holeConfig.Count; i++)
        {
            if(holeConfig[i].Level == level)
            {
                return holeConfig[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取游戏等级奖励配置
    /// </summary>
    /// <param name="rank"> 游戏结算排名 </param>
    public GameRewardData GetRewardData(int rank)
    {
        var rewardList = rewardData.GameRewardItems;
        if (rewardList == null)
        {
            return null;
        }

        // GameOverUI passes 1-based ranks, so the top row of its sorted ranking asks for Rank 1.
        return rewardList.Find((a) =>
        {
            return a.Rank == rank;
        });
    }

    /// <summary>
    /// 获取签到奖励数据
    /// </summary>
    public SignInRewardData GetSignRewardData(int day)
    {
        var signInRewardList = signRewardData.SignInRewardItems;
        if (signInRewardList == null)
        {
            return null;
        }

        // With duplicate Day entries, List.Find returns the earliest one.
        return signInRewardList.Find((a) =>
        {
            return a.Day == day;
        });
    }
}
