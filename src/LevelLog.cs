/*
 * Collects the statistics for one play of a level and converts its core counters to a JSON dict
 * and back. These counters are moves, props, bombs, obstacles and continuous eliminations.
 * Obstacle figures come from scanning the live grid through LevelController.Current.
 * InitObstacleInfo records the starting obstacle counts and the full step budget, and the
 * percentage properties divide by those values. Prop use is kept as counts keyed by
 * UserModel.GetSystemId strings, and each add also raises numProps. The activity counters, the
 * jelly statistics and the swap and bomb-tap counts stay in memory only and are not serialized.
 */
using System.Text;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 关卡内相关log项的记录
/// </summary>
public class LevelLog
{

    /// <summary>
    /// 关卡结果 0失败 1胜利 2放弃
    /// </summary>
    public LevelLogResult result;

    /// <summary>
    /// 关卡id
    /// </summary>
    public int level;

    /// <summary>
    /// 随机种子没
    /// </summary>
    public int seedId;

    /// <summary>
    /// 此关面板上使用的额外的打乱次数
    /// </summary>
    public int shuffleCount;
    
    /// <summary>
    /// 此关游戏开始时步数
    /// </summary>
    public int initMoves;

    /// <summary>
    /// 此关游戏结束时步数
    /// </summary>
    public int currMoves;

    /// <summary>
    /// 此关内此关目标
    /// </summary>
    public string targetInfo = string.Empty;

    private int _bombCreated = 0;
    /// <summary>
    /// 此关产生道炸弹的数量
    /// </summary>
    public int bombCreated{
        get
        {
            return _bombCreated;
        }
        set
        {
            _bombCreated = value;
        }
    }

    /// <summary>
    /// 此关已经使用的道具数量
    /// </summary>
    public int numProps;

    /// <summary>
    /// 此关玩家总共进行的操作次数
    /// </summary>
    public int OperateCount {
        get
        {
            // For example, 12 swaps and 3 bomb taps give 15 operations.
            return SwapCount + TriggerBombCount;
        }
    }

    /// <summary>
    /// 此关玩家总共进行的交换次数
    /// </summary>
    public int SwapCount
    {
        get;set;
    }

    /// <summary>
    /// 此关玩家总共进行的点击触发炸弹的次数
    /// </summary>
    public int TriggerBombCount
    {
        get; set;
    }


    /// <summary>
    /// 此关玩家挑战次数，来自关卡入口
    /// </summary>
    public int challengeCount;

    /// <summary>
    /// 关卡内获得金币个数
    /// </summary>
    public int coinObtained;

    /// <summary>
    /// 关卡内耗时，以秒为单位
    /// </summary>
    public long timePassed;

    /// <summary>
    /// 在爆炸阶段产生的炸弹数量
    /// </summary>
    public int bombRound;

    private int _inspiration;

    /// <summary>
    /// 关卡内灵感元素获取个数
    /// </summary>
    public int inspiration {get{return _inspiration;}}
    
    /// <summary>
    /// 关卡内获得一个灵感元素
    /// </summary>
    public void GotOneInInspiration()
    {
        _inspiration++;
    }

    private int _targetCakeBakingEvent;

    /// <summary>
    /// 关卡内烘焙活动需要的蛋糕片数量
    /// </summary>
    public int targetCakeBakingEvent {get{return _targetCakeBakingEvent;}}

    private int _currentCakeBakingEvent;

    /// <summary>
    /// 关卡内烘焙活动拥有的蛋糕片数量
    /// </summary>
    public int currentCakeBakingEvent {get{return _currentCakeBakingEvent;}}

    /// <summary>
    /// 关卡内获得一枚蛋糕片
    /// </summary>
    public void CollectOneCake()
    {
        // Collection stops at the target. The target stays 0 until InitBakingEventData runs, so
        // before that no piece is counted and BakingEventCollectCompeleted already returns true.
        if (_currentCakeBakingEvent >= _targetCakeBakingEvent)
        {
            return;
        }
        _currentCakeBakingEvent++;
    }

    /// <summary>
    /// 烘焙活动上一关是否已经完成蛋糕合成的条件
    /// </summary>
    /// <returns></returns>
    public bool BakingEventCollectCompeleted()
    {
        return _currentCakeBakingEvent >= _targetCakeBakingEvent;
    }

    /// <summary>
    /// 下一关完成蛋糕合成
    /// </summary>
    public void CheatCompeleteBakingEvent()
    {
        // This only works in cheat mode; otherwise the counters are left as they are.
        if (!Singleton<GameManager>.Instance.IsCheat)
        {
            return;
        }
        _currentCakeBakingEvent = _targetCakeBakingEvent;
    }

    /// <summary>
    /// 初始化烘焙活动数据值
    /// </summary>
    public void InitBakingEventData()
    {
        _targetCakeBakingEvent = BakeActivityConfig.Current.GetMinCakePieceCount();
    }

    private int _piggySaveMoneyCoins;

    /// <summary>
    /// 小猪储蓄活动 关卡内关闭menu前获得钱数
    /// </summary>
    public int piggySaveMoneyCoins
    {
        // The stored value is multiplied by 10 when read, so setting 3 reads back as 30.
        get { return _piggySaveMoneyCoins*10; }
        set { _piggySaveMoneyCoins = value; }
    }

    /// <summary>
    /// -1 means no stage has been cached. CachePiggyStage leaves this value unchanged when the
    /// SaveMoney_B controller is not found.
    /// </summary>
    private int _stageBeforeWin = -1;

    /// <summary>
    /// 胜利之前的小猪储蓄活动 开启罐子的个数
    /// </summary>
    public int stageBeforeWin
    {
        get { return _stageBeforeWin; }
    }

    /// <summary>
    /// 记录当前小猪储蓄活动阶段
    /// </summary>
    public void CachePiggyStage()
    {
        var pigController = Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.SaveMoney_B,false);
        if (pigController != null)
        {
            _stageBeforeWin = pigController.GetPigState();
        }
    }
    /// <summary>
    /// 竖炸横炸引爆者活动 记录关卡内产生的炸弹
    /// </summary>
    private int _bombGenerateCountForEventC;
    
    public int bombGenerateCountForEventC{get{ return _bombGenerateCountForEventC;}}

    public void AddOneBombForEventC()
    {
        // Counts a bomb only when the DailyEvent_Balloon_A activity may give awards at the current
        // level status. AddOneBombForEventCWithoutCheck skips this gate.
        if (!Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_Balloon_A, Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            return;
        }
        _bombGenerateCountForEventC ++ ;
    }

    public void AddOneBombForEventCWithoutCheck()
    {
        _bombGenerateCountForEventC++;
    }

    /// <summary>
    /// 拖拉机挑战春季活动 此关红色糖果消除积分
    /// </summary>
    private int _redElementCountForCarEvent;
    
    public int redElementCountForCarEvent{get{return _redElementCountForCarEvent;}}

    /// <summary>
    /// 关卡中获得红色糖果
    /// </summary>
    public void AddRedElementElimCount()
    {
        // Each call adds the configured multiplier, so with a magnification of 2, five red
        // eliminations give 10.
        _redElementCountForCarEvent += ToyCarActivityConfig.Current.scoreMagnification;
    }

    /// <summary>
    /// 记录本关中各颜色果冻的消除数量 用于果汁活动统计
    /// </summary>
    private Dictionary<ElementColor, int> jellyElimStatistics = new Dictionary<ElementColor, int>();

    /// <summary>
    /// 增加一个某色果冻的消除
    /// </summary>
    /// <param name="color"></param>
    public void AddJellyElimCount(ElementColor color)
    {
        // None is ignored. A color's first elimination creates its entry with a count of 1.
        if (color == ElementColor.None)
        {
            return;
        }
        if (jellyElimStatistics.ContainsKey(color))
        {
            jellyElimStatistics[color] = jellyElimStatistics[color] + 1;
        }
        else
        {
            jellyElimStatistics.Add(color, 1);
        }
    }

    /// <summary>
    /// 获取果冻消除的统计数
    /// </summary>
    /// <returns></returns>
    public string GetJellyElimCount()
    {
        //log特意统一系数按红色上色下色绿色消除数量保存，中间会留无消除项
        StringBuilder sb = new StringBuilder();
        // Walks the enum values from 1 up to Rainbow (exclusive) and joins their counts with '.',
        // writing 0 for missing colors. If values 1 to 3 come before Rainbow and color 2 was
        // eliminated twice, the result is "0.2.0".
        for (int i = 1; i < (int)ElementColor.Rainbow; i++)
        {
            int count = 0;
            jellyElimStatistics.TryGetValue((ElementColor) i, out count);
            sb.Append(count);
            if (i < (int)ElementColor.Rainbow - 1)
            {
                sb.Append('.');
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// 需求转换，红黄绿色果冻转换为单色果冻的统计字典
    /// </summary>
    public Dictionary<ElementColor, int> colorElementCountForJuicer
    {
        get
        {
            // Returns null, not an empty dictionary, when none of red, yellow or green was
            // eliminated. Only those three colors are copied.
            if (!HasColorElementForJuicer())
            {
                return null;
            }
            Dictionary<ElementColor, int> colorStatistics = new Dictionary<ElementColor, int>();
            if (jellyElimStatistics.ContainsKey(ElementColor.Red))
            {
                colorStatistics.Add(ElementColor.Red, jellyElimStatistics[ElementColor.Red]);
            }
            if (jellyElimStatistics.ContainsKey(ElementColor.Yellow))
            {
                colorStatistics.Add(ElementColor.Yellow, jellyElimStatistics[ElementColor.Yellow]);
            }
            if (jellyElimStatistics.ContainsKey(ElementColor.Green))
            {
                colorStatistics.Add(ElementColor.Green, jellyElimStatistics[ElementColor.Green]);
            }
            return colorStatistics;
        }
    }

    /// <summary>
    /// 有效的统计数据
    /// </summary>
    /// <returns></returns>
    public bool HasColorElementForJuicer()
    {
        return jellyElimStatistics.ContainsKey(ElementColor.Red)
            || jellyElimStatistics.ContainsKey(ElementColor.Yellow)
            || jellyElimStatistics.ContainsKey(ElementColor.Green);
    }

    private int _addFiveStep;

    public int addFiveStep
    {
        get { return _addFiveStep; }
        set { _addFiveStep = value; }
    }

    /// 步数被填充为0的次数
    public int moveStepLeft;

    /// 使用步数小幅干预前关卡剩余步数
    public int moveStepLevelBeforeJammingTime;

    public int failedCount = 0;

    public int failedOperation = 0;   //是否某步失败

    public int addFiveAdsTimes = 0;

    public int addFiveAdsSteps = 0;

    public int addFiveAdsGotStepAwardTimes = 0;

    public int addFiveTime = 0;

    public int initStepContainBoardAddStepEle;

    public int usedStepForPoorExperience;

    public int levelEndRemainObstacleInitCount;

    public int levelEndRemainObstacleInitLayers;
    
    public int levelEndRemainObstacleCount;

    public int levelEndRemainObstacleLayers;   //关卡结束时剩余障碍层数

    public int adsGetStepLevelStart;

    public int adsStepUsedLevelStartGot;

    /// <summary>
    /// Ten slots, each saved under its own flat key, continuousElim0 to continuousElim9.
    /// </summary>
    public int[] continuousElim = new int[10];

    /// 关卡失败前需要的炸弹轮数
    public int bombExplode;

    private Dictionary<string, int> usedProps = new Dictionary<string, int>();

    public LevelLog()
    {
        for (int i = 0; i < continuousElim.Length; i++)
        {
            continuousElim[i] = 0;
        }
    }

    public float PercentageRemainObstacleCount {
        get
        {
            // A zero baseline gives 0 rather than a division by zero. With 3 of 12 obstacles left,
            // the result is 0.25.
            if (levelEndRemainObstacleInitCount == 0)
            {
                return 0f;
            }
            return levelEndRemainObstacleCount * 1f / levelEndRemainObstacleInitCount;
        }
    }
    
    public float PercentageRemainObstacleLayers {
        get
        {
            if (levelEndRemainObstacleInitLayers == 0)
            {
                return 0f;
            }
            return levelEndRemainObstacleLayers * 1f / levelEndRemainObstacleInitLayers;
        }
    }

    public float PercentageRemainStepContainAddStepEle {
        get
        {
            if (initStepContainBoardAddStepEle <= 0)
            {
                return 0.0f;
            }
            // Reads the live move count from the level rather than currMoves. With 10 moves left
            // of a 40-step budget, the result is 0.25.
            float remainStep = LevelController.Current.level.moves;
            return remainStep/initStepContainBoardAddStepEle;
        }
    }
    public void UpdateAdsStepUsedLevelStartGot()
    {
        // Keeps the largest value seen. With 5 ad steps granted at start and currMoves at 2, it
        // becomes 3; a smaller or negative difference never lowers it.
        adsStepUsedLevelStartGot = Mathf.Max(adsStepUsedLevelStartGot,adsGetStepLevelStart - currMoves);
    }

    public void InitObstacleInfo()
    {
        // The current obstacle state becomes the baseline. The grid must already exist, because
        // UpdateObstacleInformation returns early without a controller or a grid view.
        UpdateObstacleInformation();
        levelEndRemainObstacleInitCount = levelEndRemainObstacleCount;
        levelEndRemainObstacleInitLayers = levelEndRemainObstacleLayers;
        initStepContainBoardAddStepEle = initMoves;

        CellModel[] addStepCells = Engine.Instance.GetActiveCells(LevelController.Current.currGridView.model, (cell) =>
        {
            return cell != null
            && cell.HasElement()
            && cell.element.type == ElementType.AddStep;
        }, false);

        if (addStepCells != null && addStepCells.Length > 0)
        {
            foreach (var cell in addStepCells)
            {
                // Each AddStep element's subType is added to the step budget.
                initStepContainBoardAddStepEle += cell.element.subType;
            }
        }

        var item = LevelController.Current.adsRewardItem;
        if (item != null && item.item != null && item.item.type == SysteItemType.AddStep)
        {
            // An AddStep ad reward adds its subType too. For example, 25 initial moves, two
            // AddStep cells of 5 and a reward of 3 make 38.
            initStepContainBoardAddStepEle += (int)item.item.subType;
        }
        
        // Truncated to 70 percent, so a budget of 38 gives 26.
        usedStepForPoorExperience = (int)(initStepContainBoardAddStepEle * 0.7f);
    }

    // 更新剩余障碍层数 层数定义不是障碍物本身定义的HP 是所有障碍物叠加出来的很多层
    public void UpdateObstacleInformation()
    {

        if (LevelController.Current == null)
        {
            return;
        }
        if (LevelController.Current.currGridView == null)
        {
            return;
        }
        // Both totals are zeroed before summing, so repeated calls do not pile up.
        levelEndRemainObstacleCount = 0;
        levelEndRemainObstacleLayers = 0;

        GridModel gridModel = LevelController.Current.currGridView.model;

        for (int row = 0; row < gridModel.rowSpan; row++)
        {
            for (int col = 0; col < gridModel.colSpan; col++)
            {
                CellModel cell = gridModel.GetActiveCellAt(row, col);
                if (cell != null && cell.enable)
                {
                    int layer = 0;
                    bool hasObstacle = false;
                    // GetLayerInfo fills in this enabled cell's layer count and whether it holds
                    // an obstacle.
                    cell.GetLayerInfo(ref layer, ref hasObstacle);
                    levelEndRemainObstacleLayers += layer;
                    levelEndRemainObstacleCount += (hasObstacle ? 1 : 0);
                }
            }
        }

        //左右炮台筐不能算层数 消耗那类计次统计层数 可被消耗的层数是本身HP和真正的层数的差值
        Dictionary<int, int> crateHPDict = new Dictionary<int, int>();
        var buttons = Engine.Instance.GetActiveCells(gridModel, (cell) =>
        {
            return cell.HasElement()
            && cell.element.type == ElementType.Button;
        }, false);
        if (buttons != null && buttons.Length > 0)
        {
            foreach (var btn in buttons)
            {
                // Buttons are grouped by subType, and the highest hp in each group is added once.
                // Two subType-1 buttons with hp 3 and 5 plus one subType-2 button with hp 2 add 7
                // layers.
                if (crateHPDict.ContainsKey(btn.element.subType))
                {
                    crateHPDict[btn.element.subType] = System.Math.Max(crateHPDict[btn.element.subType],
                        btn.element.hp);
                }
                else
                {
                    crateHPDict[btn.element.subType] = btn.element.hp;
                }
            }
        }
        foreach (int layerValue in crateHPDict.Values)
        {
            levelEndRemainObstacleLayers += layerValue;
        }
    }
    
    public bool HasUsedCertainProp(PropsType type)
    {
        return usedProps.ContainsKey(UserModel.GetSystemId(SysteItemType.Prop, type));
    }

    public bool HasUsedStartProp()
    {
        // Checks every StartPropType value from AddStep up to Max (exclusive) and returns on the
        // first one recorded.
        for (int i = (int)StartPropType.AddStep; i < (int)StartPropType.Max; i++)
        {
            string key = UserModel.GetSystemId(SysteItemType.StartProp, (StartPropType)i);
            if (usedProps.ContainsKey(key)) {
                return true;
            }
        }
        return false;
    }

    public void AddStartPropUsed(StartPropType type, int num = 1)
    {
        if (type == StartPropType.None)
        {
            return;
        }
        // The entry grows by num, but numProps grows by one per call. Calling this twice with num
        // 3 leaves the entry at 6 and numProps at 2.
        string sysID = UserModel.GetSystemId(SysteItemType.StartProp, type);
        if (usedProps.ContainsKey(sysID))
        {
            usedProps[sysID] = usedProps[sysID] + num;
        }
        else
        {
            usedProps.Add(sysID, num);
        }
        numProps++;
    }

    public void AddUnlimitedStartPropUsed(StartPropType type, int num = 1)
    {
        if (type == StartPropType.None)
        {
            return;
        }
        // Same accumulation as start props, but the key is built for the UnlimitedStartProp item
        // type.
        string sysID = UserModel.GetSystemId(SysteItemType.UnlimitedStartProp, type);
        if (usedProps.ContainsKey(sysID))
        {
            usedProps[sysID] = usedProps[sysID] + num;
        }
        else
        {
            usedProps.Add(sysID, num);
        }
        numProps++;
    }
    
    public void AddAutoStartPropUsed(AutoStartPropType type, int num = 1)
    {
        if (type == AutoStartPropType.None)
        {
            return;
        }
        // Same accumulation, keyed by the AutoStartProp item type.
        string sysID = UserModel.GetSystemId(SysteItemType.AutoStartProp, type);
        if (usedProps.ContainsKey(sysID))
        {
            usedProps[sysID] = usedProps[sysID] + num;
        }
        else
        {
            usedProps.Add(sysID, num);
        }
        numProps++;
    }

    public void AddPropUsed(PropsType type, int num = 1)
    {
        // Unlike the start-prop variants, there is no None check here.
        string sysID = UserModel.GetSystemId(SysteItemType.Prop, type);
        if (usedProps.ContainsKey(sysID))
        {
            usedProps[sysID] = usedProps[sysID] + num;
        }
        else
        {
            usedProps.Add(sysID, num);
        }
        numProps++;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();

        json.Set("level", level, true);
        json.Set("seedId", seedId, true);
        json.Set("result", (int)result, true);
        json.Set("shuffleCount", shuffleCount, true);
        json.Set("addFiveStep", addFiveStep, true);

        json.Set("initMoves", initMoves, true);
        json.Set("currMoves", currMoves, true);
        json.Set("moveStepLeft", moveStepLeft, true);

        json.Set("targetInfo", targetInfo, true);

        json.Set("bombCreated", _bombCreated, true);

        json.Set("numProps", numProps, true);
        json.Set("challengeCount", challengeCount, true);
        json.Set("coinObtained", coinObtained, true);
        json.Set("timePassed", timePassed, true);
        json.Set("bombRound", bombRound, true);
        json.Set("failedOperation", failedOperation, true);

        json.Set("levelEndRemainObstacleCount", levelEndRemainObstacleCount, true);
        json.Set("levelEndRemainObstacleLayers", levelEndRemainObstacleLayers, true);

        // The array is flattened into one key per slot, and deserialization reads the keys back
        // with the same names.
        for (int i = 0; i < continuousElim.Length; i++)
        {
            json.Set("continuousElim" + i, continuousElim[i], true);
        }
        MTJSONObject usedpropsObj = MTJSONObject.CreateDict();
        foreach (var item in usedProps)
        {
            // Prop counts are nested under "usedProps" as a dict keyed by system id.
            usedpropsObj.Set(item.Key.ToString(), item.Value, true);
        }
        json.Set("usedProps", usedpropsObj, true);

        return json;
    }

    public void DeserializeToJson(MTJSONObject json)
    {
        level = json.GetInt("level",level);
        seedId = json.GetInt("seedId",seedId);
        // Missing keys keep the current field values as defaults. The result is stored as an int
        // and cast back to the enum.
        result = (LevelLogResult)json.GetInt("result", (int)result);
        shuffleCount = json.GetInt("shuffleCount",shuffleCount);
        addFiveStep = json.GetInt("addFiveStep",addFiveStep);

        initMoves = json.GetInt("initMoves",initMoves);
        currMoves = json.GetInt("currMoves",currMoves);
        moveStepLeft = json.GetInt("moveStepLeft",moveStepLeft);

        targetInfo = json.GetString("targetInfo",targetInfo);

        _bombCreated = json.GetInt("bombCreated",_bombCreated);

        numProps = json.GetInt("numProps", numProps);
        challengeCount = json.GetInt("challengeCount", challengeCount);
        coinObtained = json.GetInt("coinObtained", coinObtained);
        timePassed = json.GetLong("timePassed", timePassed);
        bombRound = json.GetInt("bombRound", bombRound);
        failedOperation = json.GetInt("failedOperation", failedOperation);

        levelEndRemainObstacleCount = json.GetInt("levelEndRemainObstacleCount", levelEndRemainObstacleCount);
        levelEndRemainObstacleLayers = json.GetInt("levelEndRemainObstacleLayers", levelEndRemainObstacleLayers);


        for (int i = 0; i < continuousElim.Length; i++)
        {
            continuousElim[i] = json.GetInt("continuousElim"+i, continuousElim[i]);
        }

        // The prop map is cleared and rebuilt from the "usedProps" dict, so this method expects
        // that entry to be present.
        usedProps.Clear();
        MTJSONObject usedpropsObj = json["usedProps"];
        foreach (var item in usedpropsObj.dict)
        {
            usedProps.Add(item.Key,item.Value.i);
        }
    }
}
