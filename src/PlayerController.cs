/*
 * Runs one hole, either the local player or an AI, in the eat-and-grow game. Start wires two
 * SensorController events, caches colliders, applies level and skin, loads the level's HoleData
 * and registers with LevelManager. The target sensor makes items at or below the hole's level
 * start falling, the destroy sensor kills them for experience, and contact can kill a lower-level
 * hole. ExpUp turns experience into level-ups through SetLevel, which rescales the hole and, for
 * the player, moves the camera. currentLevel, holeItemData and levelInitExp must change together,
 * as ExpUp updates them as a set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Com.LuisPedroFonseca.ProCamera2D;


/// <summary>
/// 黑洞（Hole）角色主控制器。
/// 控制移动、体积成长、吞噬目标、死亡与复活等核心玩法。
/// 同时通过 Sensor 系统与场景 Item 交互，实现「邻近 Item 下坠吞噬」。
/// </summary>
public class PlayerController : MonoBehaviour
{
    // ================= 属性 & 状态 =================

    /// <summary> 水平移动分量（局部 forward 投影）。 </summary>
    Vector3 moveH;
    /// <summary> 垂直移动分量（局部 right 投影）。 </summary>
    Vector3 moveV;
    /// <summary> 当前瞬时速度，不超过 moveSpeed。 </summary>
    float currentSpeed;

    /// <summary> moveSpeed：角色移动速度。 </summary>
    [Tooltip("moveSpeed")]
    public float moveSpeed = 5;

    /// <summary> targetTags：传感器检测目标 Tag 列表。 </summary>
    [Tooltip("targetTags")]
    public string[] targetTags;
    /// <summary> 默认恢复层。 </summary>
    [Tooltip("defaultLayer")]
    public int defaultLayer;
    /// <summary> 下坠层。 </summary>
    [Tooltip("targetLayer")]
    public int targetLayer;

    /// <summary> 玩家/AI 名称（用于 UI 显示）。 </summary>
    [Tooltip("playerName")]
    public string playerName;
    /// <summary> 是否为玩家本人（决定 UI 显示与镜头）。 </summary>
    [Tooltip("isPlayer")]
    public bool isPlayer;
    /// <summary> 是否可以复活。 </summary>
    [System.NonSerialized]
    public bool isCanRevive = true;
    /// <summary> 复活倒计时时长（秒）。 </summary>
    [Tooltip("ReviveTime")]
    public int ReviveTime = 4;
    /// <summary> 子 Item 召唤传感器（发现可吞噬物 → 吸入下坠）。 </summary>
    [Tooltip("SensorController")]
    public SensorController targetSensor;
    /// <summary> 吞噬传感器：接触到的 Item 被吞噬。 </summary>
    public SensorController destroySensor;

    /// <summary> holeSize：角色体积（决定吞噬大小）。 </summary>
    protected float holeSize;
    /// <summary> 锁定标记（死亡时重置）。 </summary>
    protected bool holeLocked;

    /// <summary> 缩放因子：每级对应的体积倍率。 </summary>
    protected float scaleFactor = 1;

    // ============== 运行时 ==============

    /// <summary> 角色所有 Collider（用于死亡/复活批量启停）。 </summary>
    protected Collider[] allColliders;

    /// <summary> 是否死亡（死亡后冻结移动、禁用碰撞）。 </summary>
    protected bool isDead;

    /// <summary> 当前等级。 </summary>
    public int currentLevel = 1;
    /// <summary> 当前经验（吞噬可累积）。 </summary>
    public int CurrentExp;

    /// <summary> 当前选用皮肤 ID。 </summary>
    public int currentSkin;

    /// <summary> 当前等级对应的配置（缓存）。 </summary>
    protected HoleData holeItemData;

    /// <summary> 进入当前等级时的经验值。 </summary>
    protected int levelInitExp;

    /// <summary>
    /// Multiplier passed to the movement controller's SetMoveSpeedScale. It is 1 by default and 1.5
    /// for the player when buff bit 1 is set, and ItemRevive reapplies it.
    /// </summary>
    protected float speedScale = 1;

    /// <summary>
    /// Counts ExpUp calls; the player's count is shown in GameUI.
    /// </summary>
    protected int eatNum;

    /// <summary>
    /// Fetched in Start; ItemDie, ItemRevive and ExpUp all call it, so they depend on Start having
    /// run.
    /// </summary>
    protected HeadInfoUI headUI;

    /// <summary> 是否死亡。 </summary>
    public bool IsDead
    {
        get { return isDead; }
    }

    public float HoleSize {
        get { return holeSize; }
        set { holeSize = value; }
    }

    // ================= 生命周期 =================

    void Awake()
    {
    }

    void Start()
    {
        headUI = gameObject.GetComponent<HeadInfoUI>();
        // 订阅召唤传感器：吸入可下坠 Item
        targetSensor.TriggerEnter += targetSensor_TriggerEnter;
        targetSensor.TriggerExit += targetSensor_TriggerExit;
        targetSensor.TriggerStay += targetSensor_TriggerStay;

        // 订阅吞噬传感器：吞噬接触到自己的 Item
        destroySensor.TriggerEnter += destroySensor_TriggerEnter;

        // 缓存碰撞体便于批量启停
        allColliders = gameObject.GetComponentsInChildren<Collider>();
        isDead = false;
        // scaleFactor must be set before SetLevel, which computes holeSize as level times 1.8;
        // level 3 gives 5.4.
        scaleFactor = 1.8f;
        speedScale = 1;
        holeSize = 1;

        // 再应用等级（会用到已赋值的 currentLevel）
        SetLevel(currentLevel);

        // 最后应用皮肤
        SetSkin(currentSkin);
        // Fetched after SetLevel, this is the config of the starting level, which ExpUp uses as
        // the experience threshold and GetRewardExp as the kill reward.
        holeItemData = DataManager.GetInstance().GetHoleData(currentLevel);
        OnStart();
    }

    public virtual void SetLevel(int level)
    {
        currentLevel = level;
        holeSize = currentLevel * scaleFactor;
        transform.localScale = Vector3.one * holeSize; // 更新角色占地与视觉大小
        if (isPlayer)
        {
            var proCam = Camera.main.gameObject.GetComponent<ProCamera2D>();
            // The player hole becomes ProCamera2D's target only when the camera has none; the
            // offset tween below always writes to target 0.
            if (proCam.CameraTargets.Count == 0)
            {
                proCam.AddCameraTarget(transform);
            }
            //Move Camera
            var startY = proCam.CameraTargets[0].TargetOffset.y;
            // Target offset and camera height both grow with level and are tweened over one second
            // with OutCubic; level 2 gives offset y -15 and camera y 24.
            var endY = -(5+level*5);
            DOVirtual.Float(startY, endY, 1f, (float x) =>
            {
                proCam.CameraTargets[0].TargetOffset = new Vector2(0f, x);
            }).SetEase(Ease.OutCubic);

            //Move Camera Up
            var startPos = Camera.main.transform.position;
            var startPosY = startPos.y;
            var endPosY = 12 + level * 6;
            DOVirtual.Float(startPosY, endPosY, 1f, (float x) =>
            {
                Camera.main.transform.position = new Vector3(startPos.x, x, startPos.z);
            }).SetEase(Ease.OutCubic);

            // 速度 Buff：额外移动速度
            if ((Singleton<PlayerData>.GetInstance().hasBuff & 1) > 0)
            {
                speedScale = 1.5f;
            }
            GetComponent<MainController>().rc.SetMoveSpeedScale(speedScale);
            
        }
        else
        {
            // AI holes pass speedScale, which for them stays at the 1 set in Start.
            GetComponent<AIController>().rc.SetMoveSpeedScale(speedScale);
        }
    }

    public void SetSkin(int skinId)
    {
        currentSkin = skinId;
        var skinTrans = transform.Find("skin");
        if (skinTrans == null)
        {
            Debug.LogError("Can't Find Hole Skin Transform !");
            return;
        }


        // AvatarList is indexed directly by skin ID, so the ID is a list position.
        var avatarData = DataManager.GetInstance().avatarData.AvatarList[currentSkin];
        if (avatarData == null)
        {
            Debug.LogError("Can't Find Hole Avatar Data !");
            return;
        }
        var skinRes = avatarData.SkinRes;

        var skinPrefab =  ResourceHelper.GetInstance().Load<GameObject>(skinRes);
        if (skinPrefab==null)
        {
            Debug.LogError("Can't Create Skin Res !");
            return;
        }
        // The old skin is destroyed only after the new prefab has loaded, so a failed load keeps
        // the current skin in place.
        Destroy(skinTrans.gameObject);
        
        var skinObj = Instantiate(skinPrefab);
        skinObj.transform.SetParent(transform, false);
        skinObj.name = "skin";
        if (isPlayer)
        {
            skinObj.transform.localPosition = new Vector3(0, 0.02f, 0);
        }
    }

    protected virtual void OnStart()
    {
        // Runs last in Start, after level, skin and HoleData are set.
        LevelManager.Instance.RegisterHole(this);
    }

    public int GetLevel()
    {
       return currentLevel; 
    }

    public int GetRewardExp()
    {
        // Experience another hole gains for eating this one, taken from the current level's
        // config.
        return holeItemData.RewardExp;
    }

    // ===== Unity声明周期=====
    void Update()
    {
        // Nothing runs before the round starts or after it ends, and only AI holes call OnUpdate
        // from here.
        if (!LevelManager.Instance.isStart || LevelManager.Instance.isGameOver)
        {
            return;
        }

        if (!isPlayer)
        {
            OnUpdate();
        }
    }
    /// <summary>
    /// Hole每帧主逻辑：
    /// 1) 只有游戏进行中才执行；
    /// 2) 通过角色前后相对转换为世界方向，实现顺序无关的移动；
    /// 3) 速度控制。
    /// </summary>
    protected virtual void OnUpdate()
    {
        if (!LevelManager.Instance.isStart || LevelManager.Instance.isGameOver)
        {
            return;
        }

        //通过读取水平/垂直旋转控制方向
        Vector3 h = new Vector3(Input.GetAxis("Vertical"),0,Input.GetAxis("Horizontal"));

        // Keyboard input wins; the TouchUI joystick is read only when both keyboard axes are zero.
        if (h == Vector3.zero)
        {
            var inputVec = UIBase<TouchUI>.GetInstance().GetJoystickOffset();
            h = new Vector3(inputVec.y, 0, inputVec.x);
        }
        if (h != Vector3.zero)
        {
            // 将局部坐标系的水平/垂直轴投影到世界方向，确保指令无关顺序
            moveH = transform.forward;    // 角色局部 H 轴在世界的方向
            moveV = transform.right;      // 角色局部 V 轴在世界的方向
            moveH.y = 0; moveH.Normalize();
            moveV.y = 0; moveV.Normalize();
            // 分别以 H/V 作为基底，合成水平移动矢量
            h = h.x * moveH + h.z * moveV;
            // Normalizing makes diagonal input as long as straight input, so only the direction of
            // h is kept.
            h.Normalize();
        }
        //速度大小
        if (h.sqrMagnitude > 0)
        {
            // Any input gives moveSpeed, since the minimum of moveSpeed and a larger value is
            // moveSpeed; no input gives 0.
            currentSpeed = Mathf.Min(moveSpeed, moveSpeed + 0.5f * Time.deltaTime);
        }else
        {
            currentSpeed = 0;
        }
    }

    // ================= 死亡 / 复活 =================

    /// <summary>
    /// 死亡处理：
    /// - 关闭碰撞体、隐藏角色、标记死亡；玩家可复活时开始复活倒计时。
    /// </summary>
    public virtual void ItemDie()
    {
        Debug.Log("Die");
        // 关闭碰撞（死亡时原地不动静置）
        foreach (var coll in allColliders)
        {
            coll.enabled = false;
        }
        // 隐藏角色（复活时恢复）
        transform.localScale = Vector3.zero;
        headUI.ShowInfo(false);
        // 标记死亡
        this.isDead = true;
        this.holeLocked = false;
        if (isPlayer)
        {
            // The player stops moving at once because the movement scale drops to 0; ItemRevive
            // restores speedScale.
            GetComponent<MainController>().rc.SetMoveSpeedScale(0);
            // 检查是否能复活
            if (isCanRevive)
            {
                UIBase<GameUI>.GetInstance().ShowDieAlert(ReviveTime);
                // Revival is scheduled whatever the ad does, and the ad request carries adType 2
                // with an empty callback name.
                StartCoroutine(DelayRevive(ReviveTime));
                var info = new SdkAdInfo()
                {
                    adType = 2,
                    funcName = string.Empty,
                };
                var infoStr= JsonUtility.ToJson(info);
                Sdk.Instance.ShowAd(infoStr);
            }
        }
        // CheckPlayerNum runs for every death, player or AI, after isDead is already set.
        LevelManager.Instance.CheckPlayerNum();
    }

    IEnumerator DelayRevive(int count)
    {
        // Waits one second beyond the countdown shown by GameUI, so a ReviveTime of 4 revives
        // after 5 seconds.
        yield return new WaitForSeconds(count + 1);
        ItemRevive();
    }
    /// <summary>
    /// 复活：恢复碰撞体与尺寸，重置死亡状态。
    /// </summary>
    public void ItemRevive()
    {
        Debug.Log("Revive");
        // 重新启用碰撞
        foreach (var coll in allColliders)
        {
            coll.enabled = true;
        }
        // Size is rebuilt from the current level, so levels gained before death are kept after
        // revival.
        holeSize = currentLevel * scaleFactor;
        transform.localScale = Vector3.one * holeSize;    // 同步体积
        headUI.ShowInfo(true);

        // 解除死亡态
        this.isDead = false;
        if (isPlayer)
        {
            GetComponent<MainController>().rc.SetMoveSpeedScale(speedScale);
        }
    }

    /// <summary>
    /// 与其他 Hole 接触时，若对方等级更低且足够靠近则将其吞噬。
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        // Only holes tagged Player or Enemy are considered, and only strictly lower levels can be
        // eaten, so holes of equal level ignore each other.
        if (other.CompareTag("Player") || other.CompareTag("Enemy"))
        {
            
            var obj = other.GetComponent<PlayerController>();
            if (obj.GetLevel() < currentLevel)
            {
                var protect = holeSize - obj.HoleSize;
                var sqrMagnitude = (obj.transform.position - transform.position).sqrMagnitude;
                // The smaller hole must lie within sqrt(2) times the size gap. Sizes 5.4 and 3.6
                // give a gap of 1.8, so the limit on squared distance is 6.48, about 2.55 units.
                if (sqrMagnitude > protect * protect * 2)
                {
                    return;
                }
                var exp = obj.GetRewardExp();
                ExpUp(exp);
                // Experience is granted before the victim dies; ItemDie disables the victim's
                // colliders, so this trigger stops firing for it.
                obj.ItemDie();

                if(isPlayer)
                {
                    Singleton<TipsManager>.GetInstance().ShowTips($"吞噬<color=#FF0000>{obj.playerName}</color>获得<color=#00FF00>{exp}</color>分", 200, 3);
                }
                else
                {
                    Singleton<TipsManager>.GetInstance().ShowTips($"<color=#FF0000>{playerName}</color>残忍吞噬<color=#FF0000>{obj.playerName}</color>", 200, 3);
                }
            }
        }
    }


    private void destroySensor_TriggerEnter(Collider obj)
    {
        if (obj == null)
        {
            return;
        }
        // Tags are filtered again with this hole's own targetTags, on top of the sensor's own
        // filter.
        if (!GameHelper.CheckTag(obj, targetTags))
        {
            return;
        }

        if (obj.CompareTag("Item"))
        {
            var info = obj.GetComponent<ItemInfo>();
            if (info == null)
            {
                info = obj.GetComponentInParent<ItemInfo>();
            }
            if (info == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
            }

            // Items at or below the hole's level are eaten; larger items touching this sensor are
            // left alone.
            if (info.GetItemLevel() <= currentLevel)
            {
                var exp = info.GetRewardExp();
                ExpUp(exp);
                info.Kill();
            }

        }
    }

    private void targetSensor_TriggerEnter(Collider obj)
    {
        if (LevelManager.Instance.isGameOver || !LevelManager.Instance.isStart || isDead)
        {
            return;
        }
        if (!GameHelper.CheckTag(obj, targetTags))
        {
            return;
        }
        if (obj.CompareTag("Item"))
        {
            var info = obj.GetComponent<ItemInfo>();
            if (info == null)
            {
                info = obj.GetComponentInParent<ItemInfo>();
            }
            if (info == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
            }

            // The layer changes only when the item is small enough and StartFallDown accepts it.
            if (info.GetItemLevel() <= currentLevel&&info.StartFallDown(targetLayer))
            {
                obj.gameObject.layer = targetLayer;
            }
        }
        
    }
    private void targetSensor_TriggerExit(Collider obj)
    {
        if (obj==null)
        {
            return;
        }
        if (!GameHelper.CheckTag(obj, targetTags))
        {
            return;
        }

        if (obj.CompareTag("Item"))
        {
            var info = obj.GetComponent<ItemInfo>();
            if (info == null)
            {
                info = obj.GetComponentInParent<ItemInfo>();
            }
            if (info == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
            }

            // Leaving the target sensor restores defaultLayer and stops the fall whatever the
            // item's level.
            obj.gameObject.layer = defaultLayer;
            info.StopFallDown(defaultLayer);
        }
    }
    /// <summary>
    /// Repeats the enter check on each stay callback, so an item already inside that was too large
    /// starts falling once the hole levels up.
    /// </summary>
    private void targetSensor_TriggerStay(Collider obj)
    {
        if (LevelManager.Instance.isGameOver || !LevelManager.Instance.isStart || isDead)
        {
            return;
        }
        if (obj.CompareTag("Item"))
        {
            var info = obj.GetComponent<ItemInfo>();
            if (info == null)
            {
                info = obj.GetComponentInParent<ItemInfo>();
            }
            if (info == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
            }

            if (info.GetItemLevel() <= currentLevel && info.StartFallDown(targetLayer))
            {
                obj.gameObject.layer = targetLayer;
            }
        }
    }

    #region Level Support

    /// <summary>
    /// 增加经验：
    /// - AI 按游戏难度概率获得双倍经验；玩家有 Buff 时额外获得一半经验；
    /// - 经验达到当前等级要求时升级，并更新头顶进度与排名。
    /// </summary>
    public virtual void ExpUp(int exp)
    {
        // Experience is added before any level check, and eatNum counts every call.
        eatNum++;
        CurrentExp += exp;

        if (!isPlayer)
        {
            // Random.Range with int arguments returns 0 to 9, so an AI doubles the experience with
            // chance (difficulty + 1) / 10; difficulty 3 gives 4 in 10.
            float rand = Random.Range(0, 10);
            int gameDifficulty = (int)LevelManager.Instance.gameDifficulty;
            if (rand<=gameDifficulty)
            {
                CurrentExp += exp;
            }
        }


        if (isPlayer)
        {
            int addNum = 0;
            // Bit 2 of hasBuff gives the player half as much again, rounded down: 7 experience
            // adds 3 and shows +10.
            if ((Singleton<PlayerData>.GetInstance().hasBuff & 2) > 0)
            {
                addNum = Mathf.FloorToInt(exp * 0.5f);
                CurrentExp += addNum;
            }
            Singleton<TipsManager>.GetInstance().ShowTips("+"+ (exp + addNum), 120, 1);
            UIBase<GameUI>.GetInstance().UpdateEatNumUI(eatNum);
            UIBase<GameUI>.GetInstance().UpdateRecordNum();
        }

        int nextLevel = currentLevel + 1;

        HoleData targetLevelData = DataManager.GetInstance().GetHoleData(nextLevel);
        // When no config exists for the next level, the top level has been reached, and both the
        // level-up and the progress update are skipped.
        if (targetLevelData != null)
        { 
            // Compared with the current level's cumulative threshold; at most one level is gained
            // per call, even if CurrentExp passes several thresholds.
            if (CurrentExp >= holeItemData.ExpData)
            {
                if (isPlayer)
                {
                    UIBase<GameUI>.GetInstance().ShowLevelUp();
                }
                
                currentLevel++;
                headUI.UpdateLevel(currentLevel);
                SetLevel(currentLevel);
                moveSpeed = targetLevelData.MoveSpeed;
                // The old threshold becomes the base of the new level's progress bar before
                // holeItemData moves to the new level.
                levelInitExp = holeItemData.ExpData;
                holeItemData = targetLevelData;
            }

            // Level 10 shows a full bar.
            if (currentLevel == 10)
            {
                headUI.UpdateProgress(1);
            }
            else
            {
                // Progress is measured within the current level: base 100, threshold 250 and 175
                // experience give 75 / 150 = 0.5.
                var fromExp = CurrentExp - levelInitExp;
                var toExp = holeItemData.ExpData - levelInitExp;
                headUI.UpdateProgress(fromExp / (float)toExp);
            }
        }

        // The ranking is refreshed after every gain, at the top level as well.
        UIBase<GameUI>.GetInstance().UpdateRankUI();
    }
    #endregion
}
