/*
 * Holds the player's saved settings and progress in memory for the screens to read and change.
 * Init fills the [NonSerialized] fields from PlayerPrefs under fixed keys and passes the audio
 * settings to AudioManager. Writers such as the skin shop store to the same keys, so the next Init
 * sees their changes. Init must run before those fields are read, or they hold only their zero
 * defaults.
 */
using System;
using UnityEngine;

/// <summary>
/// 玩家数据
/// </summary>
public class PlayerData : Singleton<PlayerData>
{
    public bool isTest;     // 是否为测试
    public bool isPopupComment;    // 是否弹出评论

    [NonSerialized]
    public int skinId;  // 皮肤id
    [NonSerialized]
    public string showName; // 玩家名称
    [NonSerialized]
    public int gold;   // 金币数量 （背包金额）
    /// <summary>
    /// Ownership per skin index: 1 means unlocked and 0 means locked. It has 16 slots, matching the
    /// loop in Init.
    /// </summary>
    [NonSerialized]
    public int[] isSkinLock = new int[16];    // 皮肤解锁情况

    [NonSerialized]
    public int openMusic;   // 打开音乐设置
    [NonSerialized]
    public int openSound;   // 打开音效设置

    public GameMode gameMode;   // 游戏模式
    public StartMode startMode; // 开局模式

    [NonSerialized]
    public int curLoginDay;    // 连续登录天数
    [NonSerialized]
    public int loginTime;    // 登录时间

    [NonSerialized]
    public int curGetSignDay;   // 累计登录天数
    [NonSerialized]
    public int getSignTime;   // 签到时间

    [NonSerialized]
    public int commentReward;    // 购买评分奖励
	[NonSerialized]
	public int recordScore;   // 记录积分
    /// <summary>
    /// Boost bitmask set by the start screen, with bit 1 for the first boost and bit 2 for the
    /// second.
    /// </summary>
    public int hasBuff; // 是否有Buff
    [NonSerialized]
    public int singleModeNum; // 完成单机模式次数
    [NonSerialized]
    public int liveModeNum; // 完成活着模式次数

    public void Init()
    {
        // 测试时删除存储
        if (isTest)
        {
            // With isTest set, every stored key is wiped first, so all fields below load their
            // fallback values.
            PlayerPrefs.DeleteAll();
        }

        // 取出玩家数据
        skinId = PlayerPrefs.GetInt("SkinId", 0);
        showName = PlayerPrefs.GetString("ShowName", string.Empty);
        gold = PlayerPrefs.GetInt("Gold", 0);
        // Music and sound fall back to 1 and feed straight into AudioManager's volume setters.
        openMusic = PlayerPrefs.GetInt("Music", 1);
        openSound = PlayerPrefs.GetInt("Sound", 1);

        AudioManager.GetInstance().SetMusicVolume(openMusic);
        AudioManager.GetInstance().SetEffectVolume(openSound);

        Debug.Log("PlayerName: " + showName + " skinId: " + skinId + " gold: " + gold);
        Debug.Log("Music: " + openMusic + " Sound: " + openSound);

        for (int i = 0; i < 16; i++)
        {
            int locked = PlayerPrefs.GetInt("SkinLocked" + i, 0);
            // Skin 0 is always owned, whatever is stored under its key, so a fresh save still has
            // a usable skin.
            isSkinLock[i] = (i == 0) ? 1 : locked;
            Debug.Log("SkinLocked idx: " + i + " val: " + isSkinLock[i]);
        }
        curLoginDay = PlayerPrefs.GetInt("CurLoginDay", 0);
        loginTime = PlayerPrefs.GetInt("LoginTime", 0);
        Debug.Log("CurLoginDay: " + curLoginDay + " LoginTime: " + loginTime);

        curGetSignDay = PlayerPrefs.GetInt("CurGetSignDay", 0);
        getSignTime = PlayerPrefs.GetInt("GetSignTime", 0);
        Debug.Log("CurGetSignDay: " + curGetSignDay + " GetSignTime: " + getSignTime);
        commentReward = PlayerPrefs.GetInt("CommentReward", 0);
		recordScore = PlayerPrefs.GetInt("RecordScore", 0);

        singleModeNum = PlayerPrefs.GetInt("SingleModeNum", 0);
        liveModeNum = PlayerPrefs.GetInt("LiveModeNum", 0);
    }
}
