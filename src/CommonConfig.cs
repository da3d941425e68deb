/*
 * Holds game-wide tuning values in static fields, filled from the common config file at startup.
 * Init fetches that config through the GameConfig singleton, takes its first top-level object, and
 * passes the "value" member of each entry to InitCommonValue. InitCommonValue matches the entry
 * key against CommonConfEnum member names and writes the matching field; unmatched keys change
 * nothing. Until Init runs, fields keep their initializer values, and list fields stay null.
 * GetBuildTimeCost reads the parallel buildTimeLength and buildTimeCost lists, so it depends on
 * Init having loaded both.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class CommonConfig
{
    public static int initCash = 0;                     // 初始代币
    public static int initStar;                         // 初始星星
    public static int energyMax = 5;                    // 体力上限
    public static int diamondPriceOfFullEnergy = 0;     // 钻石全满手体力价格
    public static int recoverInterval = 1800;           // 每1800秒恢复一次
    public static HashSet<int> facebookConnectBoxAutoLevels;    // 绑定自动box的关卡
    public static int facebookConnectBoxDiamondAward = 90;      // 绑定奖励
    public static int facebookConnectBoxAutoInterval = 7200;    // 绑定弹出间隔
    public static int facebookConnectBoxAutoShowLevelLimit = -1;// 地图Box自动弹出的等级
    public static List<int> mapAutoBoxesOrder;                  // 弹出顺讯
    public static float cameraWaitTime;                         // 相机达到时间
    public static int dailyBonuesEnableLevel;                   // Daily Bonus 开始暴露的级别
    public static int VisitingGeneratedRandomNameCount = 10;    // 初始拜访自动生成随机名字的数量
    public static int VisitingGeneratedRandomLockSkinMaxCount = 2; // 初始拜访随机生成未解锁皮肤最大数量
    public static int dailyBonusTimeFirstDayMinutes;            // 新用户下，Daily Bouns 出现的 时间
    public static int dailybonusTimeIntervalMinutes;            // Daily Bouns 出现的 间隔时间
    public static List<int> buildTimeLength;                    // 加速按钮，多次点击的 时间阶段
    public static List<int> buildTimeCost;                      // 加速按钮，多次点击的 钻石阶段

    public static string GameVersion;                           // 筛选后的 游戏 版本
    public static int levelEndBonusGold = 0;                    // 新关卡结束后额外奖励的金币
    public static List<SystemAwardItem> levelEndBonusAwards;    // 额外奖励的棋子等道具
    public static int FirstPromotionComeOutLevel = 0;           // 文案吐出-第一次吐出等级
    public static int FirstPromotionComeOutDay   = 0;           // 文案吐出-第一次吐出距离安装时间
    public static int FirstPromotionComeOutCoins = 0;           // 文案吐出-第一次吐出文案金币
    public static int OtherPromotionComeOutLevel = 0;           // 文案吐出-其后吐出等级
    public static int OtherPromotionComeOutDay   = 0;           // 文案吐出-其后吐出距离安装时间
    public static int OtherPromotionComeOutCoins = 0;           // 文案吐出-其后吐出文案金币
    public static List<int> VideoAdsNewPlayerGroups;            // 视频广告：那些玩家会看见
    public static string SRVersion;

    /// <summary>
    /// Maps remaining build time to a price through bracket lists. With buildTimeLength [60, 300]
    /// and buildTimeCost [5, 10]: leftTime 30 gives 5, leftTime 100 gives 10, and leftTime 500
    /// passes every threshold and gives the last cost, 10. A leftTime of zero or less costs 0.
    /// buildTimeLength must be non-empty, and buildTimeCost needs at least as many entries.
    /// </summary>
    static public int GetBuildTimeCost(long leftTime)
    {
        if (leftTime <= 0)
        {
            return 0;
        }

        // The first threshold strictly greater than leftTime wins, so the lengths act as brackets
        // only when they are listed in ascending order.
        for (int i = 0; i < buildTimeLength.Count; ++i)
        {
            if (leftTime < buildTimeLength[i])
            {
                return buildTimeCost[i];
            }
        }

        // Time beyond every threshold is charged at the last bracket's cost.
        return buildTimeCost[buildTimeLength.Count - 1];
    }

    private CommonConfig()
    {
    }

    private static CommonConfig _instance;

    /// <summary>
    /// Lazily creates the single instance; the constructor is private, so this is the only way to
    /// reach Init. The instance holds only _data, while the loaded values live in static fields.
    /// </summary>
    public static CommonConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CommonConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Inner dictionary of the config's first top-level object, kept after Init; each entry is
    /// itself a dictionary.
    /// </summary>
    private Dictionary<string, MTJSONObject> _data;

    public void Init()
    {
        string configPath = CommonConfEnumsFileEnum.CommonConf.ToString();
        Dictionary<string, MTJSONObject> jsonDic = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(configPath).dict;
        if (jsonDic != null)
        {
            // Extra top-level objects are only reported; loading continues with the first one the
            // enumerator returns.
            if (jsonDic.Count != 1)
            {
                MTDebug.LogError("CommonConfig::Init: Config should has only one object.");
            }

            var enumerator = jsonDic.GetEnumerator();
            enumerator.MoveNext();
            _data = enumerator.Current.Value.dict;

            enumerator = _data.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string keystr                       = enumerator.Current.Key;
                // Only the "value" member of each entry is read; any other members of the entry
                // are ignored.
                Dictionary<string, MTJSONObject>    valueAndDesc = enumerator.Current.Value.dict;
                InitCommonValue(keystr, valueAndDesc["value"]);
            }
        }
        else
        {
            MTDebug.LogError("CommonConfig::Init: Config is null.");
        }
    }

    /// <summary>
    /// Keys are compared with enum member names through ToString, so the config key must spell the
    /// enum member exactly. Some keys fill fields with other names: facebookConnectBoxAutoLevel
    /// fills facebookConnectBoxAutoLevels, GooglePlay fills GameVersion, and SRVersion_GooglePlay
    /// fills SRVersion.
    /// </summary>
    private void InitCommonValue(string keystr, MTJSONObject jsObj)
    {
        if (keystr == CommonConfEnum.diamondPriceOfFullEnergy.ToString())
        {
            diamondPriceOfFullEnergy = jsObj.i;
        }
        else if (keystr == CommonConfEnum.initCash.ToString())
        {
            initCash = jsObj.i;
        }
        else if (keystr == CommonConfEnum.energyMax.ToString())
        {
            energyMax = jsObj.i;
        }
        else if (keystr == CommonConfEnum.recoverInterval.ToString())
        {
            recoverInterval = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxDiamondAward.ToString())
        {
            facebookConnectBoxDiamondAward = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxAutoInterval.ToString())
        {
            facebookConnectBoxAutoInterval = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxAutoLevel.ToString())
        {
            List<MTJSONObject> jsonArr  = jsObj.list;
            facebookConnectBoxAutoLevels    = new HashSet<int>();
            // The limit is reset before the loop so each load recomputes it as the lowest listed
            // level: [12, 5, 30] gives 5. An empty list leaves it at -1, and duplicate levels
            // collapse in the set.
            facebookConnectBoxAutoShowLevelLimit = -1;

            for (int i = 0; i < jsonArr.Count; ++i)
            {
                int curLevel    = jsonArr[i].i;
                facebookConnectBoxAutoLevels.Add(curLevel);

                if (facebookConnectBoxAutoShowLevelLimit == -1)
                {
                    facebookConnectBoxAutoShowLevelLimit = curLevel;
                }
                else
                {
                    facebookConnectBoxAutoShowLevelLimit = Mathf.Min(facebookConnectBoxAutoShowLevelLimit, curLevel);
                }
            }
        }
        else if (keystr == CommonConfEnum.mapAutoBoxesOrder.ToString())
        {
            List<MTJSONObject> jsonArr  = jsObj.list;
            mapAutoBoxesOrder           = new List<int>();

            for (int i = 0; i < jsonArr.Count; ++i)
            {
                mapAutoBoxesOrder.Add(jsonArr[i].i);
            }
        }
        else if (keystr == CommonConfEnum.cameraWaitTime.ToString())
        {
            // The stored integer is scaled by 0.001, so a config value of 1500 becomes 1.5f.
            cameraWaitTime  = jsObj.i * 0.001f;
        }
        else if (keystr == CommonConfEnum.dailyBonuesEnableLevel.ToString())
        {
            dailyBonuesEnableLevel  = jsObj.i;
        }
        else if (keystr == CommonConfEnum.dailyBonusTimeFirstDayMinutes.ToString())
        {
            dailyBonusTimeFirstDayMinutes = jsObj.i;
        }
        else if (keystr == CommonConfEnum.dailybonusTimeIntervalMinutes.ToString())
        {
            dailybonusTimeIntervalMinutes = jsObj.i;
        }
        else if (keystr == CommonConfEnum.buildTimeCost.ToString())
        {
            // Each list key replaces its whole list. buildTimeCost and buildTimeLength are loaded
            // independently, but GetBuildTimeCost pairs them by index.
            List<MTJSONObject> jsonArr  = jsObj.list;
            buildTimeCost               = new List<int>();

            for (int i = 0; i < jsonArr.Count; ++i)
            {
                buildTimeCost.Add(jsonArr[i].i);
            }
        }
        else if (keystr == CommonConfEnum.buildTimeLength.ToString())
        {
            List<MTJSONObject> jsonArr  = jsObj.list;
            buildTimeLength             = new List<int>();

            for (int i = 0; i < jsonArr.Count; ++i)
            {
                buildTimeLength.Add(jsonArr[i].i);
            }
        }
        else if (keystr == CommonConfEnum.GooglePlay.ToString())
        {
            GameVersion                 = jsObj.s;
        }
        else if (keystr == CommonConfEnum.levelEndBonusGold.ToString())
        {
            levelEndBonusGold           = jsObj.i;
        }
        else if (keystr == CommonConfEnum.levelEndBonusAwards.ToString())
        {
            List<MTJSONObject> jsonArr  = jsObj.list;
            // Awards are built into a local list and assigned only after every SystemAwardItem has
            // been constructed.
            List<SystemAwardItem> items = new List<SystemAwardItem>();

            foreach (var jsAward in jsonArr)
            {
                SystemAwardItem item    = new SystemAwardItem(jsAward);
                items.Add(item);
            }

            levelEndBonusAwards         = items;
        }
        else if (keystr == CommonConfEnum.VisitingGeneratedRandomNameCount.ToString())
        {
            VisitingGeneratedRandomNameCount            = jsObj.i;
        }
        else if (keystr == CommonConfEnum.VisitingGeneratedRandomLockSkinMaxCount.ToString())
        {
            VisitingGeneratedRandomLockSkinMaxCount     = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutLevel.ToString())
        {
            FirstPromotionComeOutLevel                  = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutDay.ToString())
        {
            FirstPromotionComeOutDay  = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutCoins.ToString())
        {
            FirstPromotionComeOutCoins  = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutLevel.ToString())
        {
            OtherPromotionComeOutLevel                  = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutDay.ToString())
        {
            OtherPromotionComeOutDay  = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutCoins.ToString())
        {
            OtherPromotionComeOutCoins  = jsObj.i;
        }
        else if (keystr == CommonConfEnum.SRVersion_GooglePlay.ToString())
        {
            SRVersion                  = jsObj.s;
        }
        else if (keystr == CommonConfEnum.VideoAdsNewPlayerGroups.ToString())
        {
            List<MTJSONObject> jsonArr  = jsObj.list;
            VideoAdsNewPlayerGroups     = new List<int>();

            for (int i = 0; i < jsonArr.Count; ++i)
            {
                VideoAdsNewPlayerGroups.Add(jsonArr[i].i);
            }
        }

    }
}
