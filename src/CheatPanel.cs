/*
 * Implements a debug popup that fills its container with one button per action label and runs the
 * action whose label matches the clicked button, using one large switch. The buttons come from a
 * shared list plus a second list picked by the current scene: level, map, or anything else. Most
 * actions read their argument from the single input field and change user data, activity models,
 * ads, asset bundles, logging or public static fields on this class. A separate strip shows the
 * server's real time and the user's offset time, and moves both forward each frame from the last
 * server reply. Several actions end by closing the panel, which also stops the optional HTTP
 * server.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;
using QuabeRex.Utils;
using System.Text;
using QuabeRex.Net;
using LevelEditor;
using QuabeRex;

/// <summary>
/// The panel keeps UI references on the instance and settings in static fields. The statics keep
/// their values across panel instances, so choices such as saveUserData, the board-game overrides
/// and the last fetched server times survive closing and reopening the panel.
/// </summary>
public class CheatPanel : PopupPanel
{

    // const
    private const string SET_PLAY_TIMES = "Set Play Times";
    /// <summary>
    /// Each label constant is both the button text and the case key in onButtonClick. Changing a
    /// value renames the button and its case together. Two actions can never share a value, because
    /// duplicate case labels do not compile.
    /// </summary>
    private const string SIMPLE_HTTP_SERVER = "Simple HTTP Server";
    private const string FABRIC_C_SHARP_CRASH = "Fabric C-Sharp Crash";
    private const string FABRIC_PLATFORM_CRASH = "Fabric Platfom Crash";
    private const string DELETE_DOWNLOADED_ASSETS = "Delete Downloaded Assets";
    private const string UNLOAD_AB = "Unload AB";
    private const string CLOSE_CHEAT = "Close Cheat";
    private const string CHANGE_CHEAT_VIEW_ACTIVE = "Change Cheat View Active";
    private const string CHANGE_CHEAT_INFO_ACTIVE = "Change Cheat Info Active";
    /// <summary>
    /// 修改服务器
    /// </summary>
    private const string CHANGE_SERVER = "Change Server";
    private const string NOT_SAVE_USER_DATA = "Not Save User Data";
    private const string SYNC_USER_DATA = "Sync User Data";
    private const string CHANGE_USER_FAILED = "Change Pull User Failed";
    private const string RESET_USER_DATA_LOCAL = "Reset Local User Data";
    private const string CHECK_MAPCONFIG = "Check Map Config";
    private const string SPEED_UP = "SPEED_UP";
    private const string SPEED_DOWN = "SPEED_DOWN";
    private const string ADD_STAR = "+50 Star";
    private const string RESET_STAR = "Reset Star";
    private const string ADD_CASH = "+10000 Cash";
    private const string RESET_CASH = "Reset Cash";
    private const string ADD_LIFE = "+1 Life";
    private const string MINUS_LIFE = "-1 Life";
    private const string ADD_STRIPE = "+ Start Stripe";
    private const string RESET_STRIPE = "Reset Start Stripe";
    private const string ADD_SQUARE = "+ Start Square";
    private const string RESET_SQUARE = "Reset Start Square";
    private const string ADD_COLOR = "+ Start Color Bomb";
    private const string RESET_COLOR = "Reset Start Color Bomb";
    private const string ADD_SPOON = "+ Spoon";
    private const string RESET_SPOON = "Reset Spoon";
    private const string ADD_BROOM = "+ Broom";
    private const string RESET_BROOM = "Reset Broom";
    private const string ADD_GLOVE = "+ Glove";
    private const string RESET_GLOVE = "Reset Glove";
    private const string UNLOCK_LV = "Unlock Level";
    private const string PLAY_LEVEL = "Play Level";
    private const string LEVEL_DIFF_PANEL = "难度强控面板";
    private const string LEVEL_DIFF_INFO = "难度强控信息";
    private const string PLAY_Next_LEVEL = "Next Level";
    private const string CHANGE_TUTOR_ENABLE = "Change Tutor Enable";
    private const string CHANGE_TUTOR_REPEAT = "Change Tutor Repeat";
    private const string SET_TUTO = "Set Tutor Step";
    private const string CHECK_TUTOR_IMAGE = "Check Tutor Images";
    private const string CUTSCENE_TUTOR_COMPLETE = "Cutscene Tutor Complete";
    private const string SET_GROUP = "Set Group ID";
    private const string SET_SEED = "Set Seed";
    private const string FINISH_TASK = "Finish Task";
    private const string CHANGE_CONTROL_CHARACTOR_MOVE = "Change Control Charactor Move";
    private const string CHANGE_CONTROL_CHARACTOR = "Change Control Charactor";
    private const string FORCE_ACTIVE_MAPPOINT = "强制激活 MapPoint";
    private const string RESET_GIFT_INDEX = "Reset Gift Index";
    private const string SET_MOVES = "Set Moves";
    private const string NOTIVE_SWAP = "Notive Swap";
    private const string SHUFFLE = "Shuflle";
    private const string COMBO = "Set Combo";
    private const string RESTART_CURRENT_LEVEL = "Restart Level";
    private const string WIN_GAME = "win game";
    private const string SHOW_JAM_WIN = "Show jamming win";
    private const string SHOW_CELL_DIRECTION = "Show Directions";
    private const string SHOW_MULTIDROP_INFO = "Show MultiDropInfo";
    private const string CHANGE_UNLIMITED_ENERGY_TIME = "Unlimited Energy Time";
    private const string CHANGE_VIEW_ALL_SKINS = "Change View All Skins";
    private const string GOT_ALL_SKINS = "Got All Skins";
    private const string VID_VISIT = "Visit UID";
    private const string REMOVE_DEFAULT_BIRD = "Remove Default Bird";
    private const string CONSOLE_ID = "Console Id";
    private const string CHANGE_TEST_BUBBLE_INDEX = "Change Test Bubble Index";
    private const string SIM_ROOM_COMPLETE = "SIM ROOM COMPLETE";
    private const string SET_WISHING_TREE_TAPS_COUTN = "Tree Taps Count";
    private const string TEST_NOTI = "Test Notification";
    private const string SET_NOTIFICATION = "Set a notification";
    private const string ADD_UNICODE_PREFIX = "Add unicode prefix";
    private const string SHOW_ACHIVEMENT = "Show Achivement";
    private const string ADD_UNLIMITED_START_PROP = "设置无限道具";
                        private const string Show_Video_ADS = "Show Video Ads";
                private const string Show_ADS_INTERSTITIAL = "Show Interstitial";
        private const string FORCE_IGNORE_ADS_CALLBACK = "测试广告出错";
        private const string CLOSE_ADS_AUTO_CACHE = "关闭广告自动缓存";
        private const string CACHE_ADS = "手动缓存广告";
    private const string USE_DIY_GAME_SERVER = "Use Diy Game Server";
    private const string CHANGE_SKIN_PLAY_ANIM = "Change Skin Play Anim";
    /// <summary>
    /// The rich-text color tags are part of the label string itself, so the clicked button's Text
    /// must carry exactly these tags for the switch case to match.
    /// </summary>
    private const string ASSIGN_BIRD_TYPE = "<color=#5B6674FF>Assign Bird Type</color>";
    private const string CHANGE_MAXOPENLEVEL = "<color=#8B3232FF>Change Max Open Level</color>";
    private const string ADDLOCALMAIL = "<color=#8B4232FF>add local mail</color>";
    private const string ADD_VERION_UPDATE_MAIL = "添加版本更新邮件";
    private const string SET_GIFT_CD = "<color=#8B4242FF>Set Gift CD</color>";
    private const string AUTO_PLAY_CUTSCENE = "<color=#8B7949FF>Auto Play</color>";
    private const string TEST_SWEARWORD_BETA = "Test SwearWord Beta";
    private const string CHECK_SKINSCONFIG = "Check SkinConfig";
    private const string DAILYBONUS_OPEN = "Open DailyBonus";
    private const string OPEN_LEVEL_SOFT_TUTORIAL = "一直打开关内软引导";
    private const string SET_DAILY_PASS_LEVEL_COUNT = "Set Daily Pass Level Count";
    private const string SET_EDIROT_VERSION = "Set Editor Version";
    private const string CHANGE_LEVEL_ROBOTSTATE = "<color=#44A73CFF>LEVEL ROBOT</color>";
    private const string SHOW_COORD = "Cells Coord Change";
    private const string FAKE_USER_CHOOSE = "Fake User Choose";
    private const string Check_Texture_Memory = "Check Texture Memory";
    private const string Run_Robot_Check_Texture_Memory = "Robot Texture Memory";
    private const string BALLOON_ADD_BOMB = "Balloon Add Bomb";
    private const string GET_SKIN = "Get Skin";
    private const string TASK_UNLOCK_CHAR_CHECK = "任务人物检测";
    private const string STREAK_SET_COUNT = "Streak Set Count";
    private const string SHOW_GAMEOBJECT = "设置可见";
    /// <summary>
    /// Written only by the FORCE_ACTIVE_MAPPOINT action, and only after the point is found,
    /// unlocked and all its characters are loaded. A missing point sets it to null. A locked point,
    /// or one with an unloaded character, leaves the previous value in place.
    /// </summary>
    public static MapPoint Active_MapPoint;
    private const string HIDE_GAMEOBJECT = "设置不可见";
    private const string OPEN_LOG = "打开log(非nodebug包)";
    private const string CLOSE_LOG = "关闭log";
    private const string REFRESH_MAP_DUCKS = "Refresh Map Ducks";
    private const string ADD_FOUND_DUCKS = "Add Found Ducks";
    private const string ADD_TOY_CAR_SCORE = "Add Toy Car Score";
    private const string SHOW_RATE_US = "Rate Us";
    private const string SHOW_DUCK_POINT = "显示所有小鸭子点";
    private const string SET_FAKE_FRIENDS = "设置好友数量";
    // 独立模块
    private const string LEVEL_OVEN_COMPELETE = "完成烘焙蛋糕";
    private const string COLLECT_AWARDS_VIEW = "无宝箱奖励弹窗(自动发放奖励)";
    private const string COLLECT_AWARDS_VIEW_WITHOUT_GET_REWARDS = "无宝箱奖励弹窗";
    private const string COLLECT_AWARDS_VIEW_WITH_GET_REWARDS = "有宝箱奖励弹窗";
    private const string USER_MODEL_MONITOR = "UserModelMonitor";
    private const string ADD_ICECREAM = "Add Icecream";
    private const string SET_CAKE_TYPE = "Set Cake Type";
    private const string SET_CAKE_COUNT_CUR_DAY = "Set Cake Count Cur Day";
    private const string HALLOWEEN_LEVEL_WIN = "Halloween Level Win";
    private const string HALLOWEEN_LEVEL_LOSE = "Halloween Level Lose";
    private const string BOARDGAME_ADD_ROOL = "BoardGame Add Rool";
    private const string BOARDGAME_SET_ROOL_NUM = "BoardGame Set Rool Num";
    private const string BOARDGAME_SET_POLICY = "BoardGame Set Policy";
    private const string BOARDGAME_SET_RANDOM_RES = "BoardGame Set Random Res";
    private const string SNOWBALL_SET_BALL_NUM = "Snowball Set Ball Num";
    private const string ANIMALBALL_SET_BALL_NUM = "AnimalBall Set Ball Num";
    private const string SNOWBALL_SET_OPERATE_COUNT = "Snowball Set OperateCount";
    private const string FORCE_LEVEL_EDITOR_TRACK = "Force Send LevelEditor Track";
    private const string OPEN_SETTING_BOX = "打开设置界面";
    private const string TIME_LIMITED_DECOR_ACTIVITY_ADD_INSPIRATION_200 = "Add Inspiration 200";
    private const string TIME_LIMITED_DECOR_ACTIVITY_CLEAR_INSPIRATION = "Clear Inspiration";
    private const string SPRING_TREE_ADD_WATER_100 = "Add Water 100";
    private const string SPRING_TREE_CLEAR_WATER = "Clear Water";
    private const string SAVE_MONEY_ACTIVITY_ADD_GOLD = "Save Money Add Gold";
    private const string CLEAR_GDPR_FLAG = "Clear GDPR Flag";
    private const string ANIMAL_BALL_ADD_PLAYER_SCORE = "animalBallAddPlayerScore";
    private const string DAILY_WIN_ADD_PAPER = "增加每日获胜贴纸数";
    private const string DAILY_WIN_CLEAR_ALREADYPASS_LEVEL = "清除每日获胜通过数";
    private const string DOWNLOAD_SERVER_USER_FILE = "download server user file";
    private const string DECRYPT_PLAYER_PREFS_FILE = "decrypt player prefs file";
    private const string SET_ABTEST_NEW_GRIND = "设置ABTest新权重分组的余数";
    private const string LOG_LOTSOF_TEST_INFOS = "10万条ABTest分组数据测试";
    private const string LOG_USER_GRIND_GROUP = "ABTest信息";
    private const string JUICER_EVENT_ADD_ELEMENTS = "榨汁机设置元素数量";
    private const string JUICER_EVENT_TAKE_COUNT_REWARD = "设置已完成订单总数";
    private const string JUICER_EVENT_CHANGE_SPECIAL_TIME = "调整特殊NPC时间";
    private const string JUICER_EVENT_NEXT_SPECIAL = "必出特殊NPC";
    private const string JUICER_EVENT_REPEAT_SAME_ACTIVITY = "榨汁机活动重复开启";
    private const string JUICER_EVENT_SIMULATE_JUICING = "榨汁机活动数据模拟";
    private const string SET_RANDOM_NPC_POINT = "设置随机行人的闲置点";
    private const string BRANCH_LEVEL_EVENT_ENERGY = "BranchLevelEvent Set Energy";
    private const string BRANCH_LEVEL_EVENT_WIN_COUNT = "BranchLevelEvent Set Win Count";
    private const string SHOW_ADDFIVE_TURNPLATE = "打开加五步转盘界面";
    private const string STOP_AB_DOWNLOAD = "Stop/Start AB Download";
    private const string OPEN_PRESENT_START_LEVEL = "OpenPresent Start Level";
    private const string OPEN_PRESENT_LEVEL_PASSED = "OpenPresent Level Passed";
    // object
    [SerializeField]
    private GameObject _cheatButton;
    /// <summary>
    /// Container that clearBg empties and showContent refills with cloned buttons each time the
    /// panel is shown.
    /// </summary>
    [SerializeField]
	private Transform bg;
    /// <summary>
    /// The one free-text argument shared by most actions. Each case parses it its own way: a plain
    /// integer, an id, "type:value", "x_y", "r.y.g", or a notification text with a trailing delay.
    /// </summary>
    public InputField _inputField;
    /// <summary>
    /// Filled on show with the tracker id, device id and Facebook id, one per line.
    /// </summary>
    public Text _userId;
    /// <summary>
    /// Shows the server group id and the local config version, each wrapped in a color tag. Start
    /// turns on rich text so the tags render as colors.
    /// </summary>
    public Text _groupId;
    /// <summary>
    /// Shows seed index, seed count and the play count derived in UpdateSeedInfo. It is emptied
    /// when no level is running.
    /// </summary>
    public Text _seedId;
    public Text gameServerUrl;
    /// <summary>
    /// Rewritten by the speed buttons so the current timeScale stays visible next to the level
    /// number.
    /// </summary>
    public Text levelInfoText;
    /// <summary>
    /// General output area. In this class only SHOW_MULTIDROP_INFO writes to it.
    /// </summary>
    public Text commonText;

    /// <summary>
    /// Displays the server real time. Update advances it every frame once a reply has set
    /// realtimeSeconds and realTimeBeginPoint.
    /// </summary>
    public Text timeText;
    /// <summary>
    /// The placeholder shows the ticking user time. While the field is focused and empty, Update
    /// copies that time into the text so it can be edited and sent by the set button.
    /// </summary>
    public InputField userTimeText;
    public Button userTimeSetButton;
    public Button userTimeResetButton;
    /// <summary>
    /// Opens the level editor, on the current level when pressed inside a level scene and on level
    /// 0 otherwise.
    /// </summary>
    public Button levelEditorBtn;
    /// <summary>
    /// Created lazily on the first SIMPLE_HTTP_SERVER click, then reused. OnClose stops it but
    /// keeps the instance.
    /// </summary>
    private QuabeRex.Net.SimpleHTTPServer _httpServer;
    // 免费转盘界面的标记
    public static bool addFiveTurnplateOpenFromCheat;

    /// <summary>
    /// Flipped by the CHANGE_SKIN_PLAY_ANIM button.
    /// </summary>
    public static bool changeSkinPlayAnim;

    // methods

    private void BranchLevelEventSetEnergy(string energy)
    {
        // Accepts only an integer from 1 to 3. For example, "2" sets energyLeft to 2, while "0",
        // "4" or "x" only log an error. Validation happens before the model lookup, so bad input
        // never touches activity data.
        int energyLeft = 0;
        if (!int.TryParse(energy, out energyLeft))
        {
            MTDebug.LogErrorFormat("[CheatPanel] 输入的体力无法转换为int型，当前输入为 -> {0}", energy);
            return;
        }
        else
        {
            if (energyLeft < 1 || energyLeft > 3)
            {
                MTDebug.LogErrorFormat("[CheatPanel] 请输入 1～3 的体力值,当前输入体力 -> {0}", energy);
                return;
            }
        }

        // The model can be missing when the branch-level activity has no user data. That case logs
        // and returns without writing.
        var model = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.BranchLevelEvent);
        if (model == null)
        {
            MTDebug.LogError("没有找到海滩连关活动的用户数据");
            return;
        }

        model.energyLeft = energyLeft;

    }

    private void BranchLevelEventSetWinCount(string winCountStr)
    {

        // Same pattern as the energy setter, with an allowed range of 1 to 7 wins.
        int winCount = 0;
        if (!int.TryParse(winCountStr, out winCount))
        {
            MTDebug.LogErrorFormat("[CheatPanel] 输入的胜场数无法转换为int型，当前输入为 -> {0}", winCountStr);
            return;
        }
        else
        {
            if (winCount < 1 || winCount > 7)
            {
                MTDebug.LogErrorFormat("[CheatPanel] 请输入 1～7 的胜场数,当前输入为 -> {0}", winCount);
                return;
            }
        }

        var model = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.BranchLevelEvent);
        if (model == null)
        {
            MTDebug.LogError("没有找到海滩连关活动的用户数据");
            return;
        }

        model.winCount = winCount;

        // Reaching the first reward threshold marks that stage's cutscene and gift view as already
        // done and sets rewardStatus to 1, so the activity does not replay them.
        if (winCount >= BeachActivityController.REWARD_LEVELS[0])
        {
            model.isFirstCutsceneFinished = true;
            model.isFirstGiftViewShowed = true;
            model.rewardStatus = 1;
        }

        // This runs after the first threshold check, so a count that reaches both thresholds ends
        // with all four flags set and rewardStatus at 2. These flags are only ever set here, never
        // cleared.
        if (winCount >= BeachActivityController.REWARD_LEVELS[1])
        {
            model.isSecondCutsceneFinished = true;
            model.isSecondGiftViewShowed = true;
            model.rewardStatus = 2;
        }
    }

    private void OpenPresentSetStartLevel(string arg)
    {
        // Non-numeric input is ignored without any message. Any integer, including a negative one,
        // is written to startLevel.
        int startLevel = -1;
        if (int.TryParse(arg, out startLevel))
        {
            var model = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<OpenPresentActivityUserModel>(ActivityType.OpenPresent);
            if (model == null)
            {
                MTDebug.LogError("没有找到连续通关宝箱活动的用户数据");
                return;
            }

            model.startLevel = startLevel;
        }


    }

    private void OpenPresentSetLevelPassed(string arg)
    {
        // Same as OpenPresentSetStartLevel, but writes the number of passed levels.
        int levelPassed = -1;
        if (int.TryParse(arg, out levelPassed))
        {
            var model = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<OpenPresentActivityUserModel>(ActivityType.OpenPresent);
            if (model == null)
            {
                MTDebug.LogError("没有找到连续通关宝箱活动的用户数据");
                return;
            }

            model.levelPass = levelPassed;
        }


    }
    // override
    public override bool CanEscape()
    {
        // Only when the base panel allows escaping does it close through OnClose, so the HTTP
        // server is stopped before the cheat box is hidden.
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    // implements MonoBehavior
    void Start()
    {
        // Needed for the color tags written into the group text in OnShowEffectStart.
        _groupId.supportRichText = true;

        // Wires the time controls and fires the first server time requests. This runs once per
        // panel instance, because Start is not called again.
        InitTime();
    }

    private void InitTime()
    {
        // If editing ends with the text still equal to the placeholder (the value Update copied
        // in), the text is cleared so the placeholder goes back to ticking.
        userTimeText.onEndEdit.AddListener(a =>
        {
            // A value of -1 in either user-time static means no valid user time has arrived yet,
            // so every time control does nothing until the server replies.
            if (userTimeBeginPoint == -1 || userTimeSeconds == -1) return;
            if (userTimeText.text == userTimeText.placeholder.GetComponent<Text>().text)
            {
                userTimeText.text = string.Empty;
            }
        });
        // Turns the typed time into an offset from the server's real time and sends it. The
        // server's reply becomes the new user time.
        userTimeSetButton.onClick.AddListener(() =>
        {
            if (userTimeBeginPoint == -1 || userTimeSeconds == -1) return;
            try
            {

                // DateTime.Parse throws FormatException on text it cannot read. The catch below
                // logs it and clears the field. The difference from the Unix epoch gives the typed
                // time in seconds.
                TimeSpan dt = DateTime.Parse(userTimeText.text) - new DateTime(1970, 1, 1);
                // This undoes the display shift in GetTimeStringAmarican. The offset constant is
                // -28800, so subtracting it adds 28800, and text shown by the panel maps back to
                // the same server seconds.
                var targetTimeZoneTimeSeconds = (long)(dt.TotalSeconds - TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS);
                // Current real time is the last reply plus whole seconds elapsed since it arrived.
                // For example, a typed value of 29300 seconds, realtimeSeconds 1000 and 20 seconds
                // elapsed give an offset of 29300 - 1020 = 28280.
                var timeOffset = targetTimeZoneTimeSeconds - (realtimeSeconds + (int)(Time.realtimeSinceStartup - realTimeBeginPoint));

                Debug.Log(timeOffset);

                GameServerHelper.Instance.SetUserTimeOffset(timeOffset, www =>
                {
                    // The reply can arrive after the panel is destroyed. Unity's overloaded == on
                    // a destroyed object reports null, so the callback stops before it touches
                    // dead UI.
                    if (this == null) return;
                    userTimeText.text = string.Empty;
                    // TryParse writes straight into the static userTimeSeconds. On failure the
                    // else branch overwrites that with -1, so the statics never hold a half-parsed
                    // value.
                    if (string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out userTimeSeconds))
                    {
                        userTimeBeginPoint = Time.realtimeSinceStartup;
                        RefreshUsertime(userTimeSeconds);
                    }
                    else
                    {
                        // Resetting both statics to -1 stops Update's ticking and turns off the
                        // set and reset buttons. The error text takes the placeholder's place.
                        userTimeSeconds = -1;
                        userTimeBeginPoint = -1;
                        userTimeText.placeholder.GetComponent<Text>().text = www.error;
                    }
                });
            }
            catch (FormatException e)
            {
                Debug.LogWarning(userTimeText.text + " Is not valid time data: " + e.StackTrace);
                userTimeText.text = string.Empty;
            }
        });
        // Asks the server to drop the user's time offset and treats the reply exactly like the set
        // button's reply.
        userTimeResetButton.onClick.AddListener(() =>
        {
            if (userTimeBeginPoint == -1 || userTimeSeconds == -1) return;
            GameServerHelper.Instance.ResetUserTime(www =>
            {
                if (this == null) return;
                userTimeText.text = string.Empty;
                if (string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out userTimeSeconds))
                {
                    userTimeBeginPoint = Time.realtimeSinceStartup;
                    RefreshUsertime(userTimeSeconds);
                }
                else
                {
                    userTimeSeconds = -1;
                    userTimeBeginPoint = -1;
                    userTimeText.placeholder.GetComponent<Text>().text = www.error;
                }
            });
        });

        levelEditorBtn.onClick.AddListener(() =>
        {
            // The editor button does nothing when no GameManager exists yet.
            if (GameManager.Instance == null)
            {
                return;
            }
            if (GameManager.Instance.isLevelScene())
            {
                GameManager.Instance.GotoLevelEditorScene(GameManager.Instance.currLevel);
            }
            else
            {
                GameManager.Instance.GotoLevelEditorScene(0);
            }
        });
        // Called last, so all listeners exist before the first replies can change the time
        // statics.
        RefreshTimeFromServer();
    }

    private void RefreshTimeFromServer()
    {
        // Shows -1 until the real-time reply arrives. Update overwrites this label as soon as both
        // real-time statics are valid.
        timeText.text = "Time:-1";
        // The real time and user time are two separate requests, and they may complete in either
        // order.
        GameServerHelper.Instance.GetRealTime(www =>
        {
            if (this == null)
            {
                return;
            }
            // On success, the arrival moment is recorded so Update can add elapsed seconds to the
            // server value without asking the server again.
            if (string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out realtimeSeconds))
            {
                realTimeBeginPoint = Time.realtimeSinceStartup;
                RefreshTime(realtimeSeconds);
            }
            else
            {
                realTimeBeginPoint = -1;
                realtimeSeconds = -1;
                timeText.text = "Time:" + www.error;
            }
        });
        userTimeText.text = string.Empty;
        // Placeholder "-1" marks the user time as unknown until the reply below replaces it.
        userTimeText.placeholder.GetComponent<Text>().text = "-1";
        GameServerHelper.Instance.GetUserTime(www =>
        {
            if (this == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out userTimeSeconds))
            {
                userTimeBeginPoint = Time.realtimeSinceStartup;
                RefreshUsertime(userTimeSeconds);
            }
            else
            {
                userTimeSeconds = -1;
                userTimeBeginPoint = -1;
                userTimeText.placeholder.GetComponent<Text>().text = www.error;
            }
        });
    }

    private string GetTimeStringAmarican(long seconds)
    {
        // Shifts server seconds by -28800 (eight hours back) from the Unix epoch before
        // formatting. For example, 28800 formats as 00:00:00 on the epoch day.
        var dateTime = new DateTime(1970, 1, 1).AddSeconds(seconds + TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS);
        return dateTime.ToString("yyyy/MM/dd HH:mm:ss");
    }

    private void RefreshTime(long time)
    {
        timeText.text = "Time:" + GetTimeStringAmarican(time);
    }

    private void RefreshUsertime(long time)
    {
        userTimeText.placeholder.GetComponent<Text>().text = GetTimeStringAmarican(time);
    }

    void Update()
    {
        // Both real-time statics must be valid. The elapsed part is truncated to whole seconds, so
        // the label changes once per second.
        if (realTimeBeginPoint != -1 && realtimeSeconds != -1)
        {
            RefreshTime(realtimeSeconds + (int)(Time.realtimeSinceStartup - realTimeBeginPoint));
        }
        if (userTimeBeginPoint != -1 && userTimeSeconds != -1)
        {
            // While focused, the placeholder stops advancing. An empty field is filled with the
            // current placeholder text so the user edits a real time, not a blank.
            if (userTimeText.isFocused)
            {
                if (string.IsNullOrEmpty(userTimeText.text))
                {
                    userTimeText.text = userTimeText.placeholder.GetComponent<Text>().text;
                }
            }
            else
            {
                // When not focused, the user time ticks like the real time, from its own reply
                // moment.
                RefreshUsertime(userTimeSeconds + (int)(Time.realtimeSinceStartup - userTimeBeginPoint));
            }
        }
    }

    // override
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        // The cheat panel appears and disappears with no show or hide effect.
        return PopupEffectType.NONE;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // The panel refreshes its info texts every time it is shown, not only once at Start.
        _userId.text = string.Format(
            "TID:{0}\nDevID:{1}\nFBID:{2}\n", Tracker.Instance.TrackId.id, GameManager.Instance.User.devId, GameManager.Instance.User.fbId);

        // A local group id of -1 means no local override is stored, which is shown in green. Any
        // stored override is shown in red.
        int localGroupId = GameConfig.Instance.ReadLocalGroupId();
        int svrGroupId = GameConfig.Instance.groupID;
        // The config version expected for the server's group id is looked up by index. It is shown
        // green when it matches the config version in use, and red otherwise.
        int svrConf = GameConfig.CONF_VERSIONS[svrGroupId];
        int localConf = GameConfig.Instance.confVersion;
        var localHintColor = (localGroupId == -1) ? "green" : "red";
        var svrHintColor = (svrConf == localConf) ? "green" : "red";
        _groupId.text = string.Format("Group: <color={0}>{1}</color>/<color={2}>{3}</color>",
            localHintColor, svrGroupId, svrHintColor, localConf);

        UpdateSeedInfo();

        gameServerUrl.text = GameServerHelper.Instance.GetUrl();
        levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;

        gameServerUrl.text = GameServerHelper.Instance.GetUrl();

        // The level scene is checked first, then the map scene. Any other scene, such as launch,
        // gets the launch list.
        if (GameManager.Instance.isLevelScene())
        {
            showContent(sceneFun);
        }
        else if (GameManager.Instance.isMapScene())
        {
            showContent(mapFun);
        }
        else
        {
            showContent(launchFun);
        }
    }

    private void UpdateSeedInfo()
    {
        LevelController levelController = LevelController.Current;
        if (levelController != null)
        {
            // Adds 1 when the current play has not yet been counted. For example, PlayCount 2 with
            // IsPlayCountAdded false shows "Play Times: 3".
            _seedId.text = string.Format("Seed: {0}/{1}  Play Times: {2}",
                levelController.level.seedId, levelController.conf.seeds.Count, GameManager.Instance.CurrLevelStatus.PlayCount + (levelController.IsPlayCountAdded ? 0 : 1));
        }
        else
        {
            _seedId.text = string.Empty;
        }
    }

    /// <summary>
    /// Labels shown in every scene, always placed before the scene-specific list.
    /// </summary>
    private string[] commonFun = new string[]
    {
        SET_GROUP,
        SET_SEED,
        UNLOCK_LV,
        FINISH_TASK,
        PLAY_Next_LEVEL,
        SPEED_UP,
        SPEED_DOWN,
        ADD_CASH,
        RESET_CASH,
        ADD_STAR,
        RESET_STAR,
        ADD_LIFE,
        MINUS_LIFE,
        GET_SKIN,
        GOT_ALL_SKINS,
        SYNC_USER_DATA,
        NOT_SAVE_USER_DATA,
        SIMPLE_HTTP_SERVER,
        CHANGE_CHEAT_VIEW_ACTIVE,
        CHANGE_CHEAT_INFO_ACTIVE,
        FABRIC_C_SHARP_CRASH,
        FABRIC_PLATFORM_CRASH,
        CHANGE_TEST_BUBBLE_INDEX,
        SET_EDIROT_VERSION,
        Check_Texture_Memory,
        Run_Robot_Check_Texture_Memory,
        SET_DAILY_PASS_LEVEL_COUNT,
        SHOW_GAMEOBJECT,
        HIDE_GAMEOBJECT,
        ADD_UNLIMITED_START_PROP,

        LEVEL_DIFF_PANEL,
        OPEN_LOG,
        CLOSE_LOG,
        SHOW_ADDFIVE_TURNPLATE,
        STOP_AB_DOWNLOAD
    };


    /// <summary>
    /// Labels for scenes that are neither a level nor the map: mostly server, tutorial, ads,
    /// notification and A/B test settings that take effect after a restart.
    /// </summary>
    private string[] launchFun = new string[]
    {
        CLOSE_CHEAT,
        CHANGE_TUTOR_ENABLE,
        CHANGE_TUTOR_REPEAT,
        SET_TUTO,
        CHANGE_SERVER,
        CHECK_TUTOR_IMAGE,
        CUTSCENE_TUTOR_COMPLETE,
        CHECK_MAPCONFIG,
        DELETE_DOWNLOADED_ASSETS,
        RESET_USER_DATA_LOCAL,
        TEST_NOTI,
        SET_NOTIFICATION,
        ADD_UNICODE_PREFIX,
        Show_Video_ADS,
        Show_ADS_INTERSTITIAL,
        FORCE_IGNORE_ADS_CALLBACK,
        CLOSE_ADS_AUTO_CACHE,
        CACHE_ADS,
        CHANGE_MAXOPENLEVEL,
        USE_DIY_GAME_SERVER,
        CONSOLE_ID,
        DAILYBONUS_OPEN,
        FAKE_USER_CHOOSE,
        TASK_UNLOCK_CHAR_CHECK,
        SET_FAKE_FRIENDS,
        TASK_UNLOCK_CHAR_CHECK,
        BOARDGAME_SET_POLICY,
        CHANGE_USER_FAILED,
        FORCE_LEVEL_EDITOR_TRACK,
        SET_ABTEST_NEW_GRIND,
        LOG_LOTSOF_TEST_INFOS,
        LOG_USER_GRIND_GROUP,
        OPEN_LEVEL_SOFT_TUTORIAL
    };

    /// <summary>
    /// Labels for the map scene. Many act on activity models and only work while that activity is
    /// in its Started period.
    /// </summary>
    private string[] mapFun = new string[]
    {
        PLAY_LEVEL,
        ADD_STRIPE,
        RESET_STRIPE,
        ADD_SQUARE,
        RESET_SQUARE,
        ADD_COLOR,
        RESET_COLOR,
        CHANGE_CONTROL_CHARACTOR_MOVE,
        CHANGE_CONTROL_CHARACTOR,
        FORCE_ACTIVE_MAPPOINT,
        RESET_GIFT_INDEX,
        CHANGE_UNLIMITED_ENERGY_TIME,
        SIM_ROOM_COMPLETE,
        CHANGE_VIEW_ALL_SKINS,
        SET_WISHING_TREE_TAPS_COUTN,
        VID_VISIT,
        Show_Video_ADS,
        Show_ADS_INTERSTITIAL,
        FORCE_IGNORE_ADS_CALLBACK,
        CLOSE_ADS_AUTO_CACHE,
        CACHE_ADS,
        REMOVE_DEFAULT_BIRD,
        ASSIGN_BIRD_TYPE,
        CHANGE_SKIN_PLAY_ANIM,
        ADDLOCALMAIL,
        SET_GIFT_CD,
        AUTO_PLAY_CUTSCENE,
        TEST_SWEARWORD_BETA,
        CHECK_SKINSCONFIG,
        FAKE_USER_CHOOSE,
        BALLOON_ADD_BOMB,
        STREAK_SET_COUNT,
        REFRESH_MAP_DUCKS,
        ADD_FOUND_DUCKS,
        SET_FAKE_FRIENDS,
        UNLOAD_AB,
        ADD_TOY_CAR_SCORE,
        COLLECT_AWARDS_VIEW,
        COLLECT_AWARDS_VIEW_WITHOUT_GET_REWARDS,
        COLLECT_AWARDS_VIEW_WITH_GET_REWARDS,
        USER_MODEL_MONITOR,
        ADD_ICECREAM,
        SET_CAKE_TYPE,
        SET_CAKE_COUNT_CUR_DAY,
        SHOW_DUCK_POINT,
        HALLOWEEN_LEVEL_WIN,
        HALLOWEEN_LEVEL_LOSE,
        BOARDGAME_ADD_ROOL,
        BOARDGAME_SET_ROOL_NUM,
        BOARDGAME_SET_RANDOM_RES,
        SNOWBALL_SET_OPERATE_COUNT,
        SNOWBALL_SET_BALL_NUM,
        ANIMALBALL_SET_BALL_NUM, TIME_LIMITED_DECOR_ACTIVITY_ADD_INSPIRATION_200,
        TIME_LIMITED_DECOR_ACTIVITY_CLEAR_INSPIRATION,
        SET_RANDOM_NPC_POINT,
        BRANCH_LEVEL_EVENT_ENERGY,
        BRANCH_LEVEL_EVENT_WIN_COUNT,
        SPRING_TREE_ADD_WATER_100,
        SPRING_TREE_CLEAR_WATER,
        SAVE_MONEY_ACTIVITY_ADD_GOLD, ANIMAL_BALL_ADD_PLAYER_SCORE,
        SHOW_RATE_US,
        DOWNLOAD_SERVER_USER_FILE,
        DECRYPT_PLAYER_PREFS_FILE,
        OPEN_SETTING_BOX,
        CLEAR_GDPR_FLAG,
        JUICER_EVENT_ADD_ELEMENTS,
        JUICER_EVENT_NEXT_SPECIAL,
        JUICER_EVENT_TAKE_COUNT_REWARD,
        JUICER_EVENT_CHANGE_SPECIAL_TIME,
        DAILY_WIN_ADD_PAPER,
        DAILY_WIN_CLEAR_ALREADYPASS_LEVEL,
        ADD_VERION_UPDATE_MAIL,
        OPEN_PRESENT_START_LEVEL,
        OPEN_PRESENT_LEVEL_PASSED,
        OPEN_LEVEL_SOFT_TUTORIAL
    };

    /// <summary>
    /// Labels for the level scene. Most act on LevelController.Current, which is expected to exist
    /// here.
    /// </summary>
    private string[] sceneFun = new string[]
    {
        PLAY_LEVEL,
        ADD_SPOON,
        RESET_SPOON,
        ADD_BROOM,
        RESET_BROOM,
        ADD_GLOVE,
        RESET_GLOVE,
        SET_MOVES,
        RESTART_CURRENT_LEVEL,
        SHUFFLE,
        COMBO,
        NOTIVE_SWAP,
        SHOW_JAM_WIN,
        WIN_GAME,
        SHOW_CELL_DIRECTION,
        SHOW_MULTIDROP_INFO,
        SET_PLAY_TIMES,
        CHANGE_LEVEL_ROBOTSTATE,
        SHOW_COORD,
        UNLOAD_AB,
        LEVEL_OVEN_COMPELETE,
        LEVEL_DIFF_INFO,
        OPEN_LEVEL_SOFT_TUTORIAL
    };

    void showContent(string[] showList)
    {
        // Destroy only takes effect at the end of the frame, so old buttons stay as children until
        // then. New ones are added alongside them in the meantime.
        clearBg();
        for (int i = 0; i < commonFun.Length; i++)
        {
            // The common buttons are created first, so they always come before the scene-specific
            // ones in the container's order.
            GameObject g = createButton(commonFun[i]);
            TransformUtil.AddChild(bg, g.transform);

        }

        for (int i = 0; i < showList.Length; i++)
        {
            GameObject g = createButton(showList[i]);
            TransformUtil.AddChild(bg, g.transform);
        }
    }

    GameObject createButton(string label)
    {
        // The clone is activated explicitly, so the template object can stay hidden.
        GameObject button = Instantiate(_cheatButton);
        button.SetActive(true);
        Button bt = button.GetComponent<Button>();
        // Only the label on the first child is set. onButtonClick later reads the first Text found
        // under the clicked object, so the template must keep its label Text there.
        Text t = bt.transform.GetChild(0).gameObject.GetComponent<Text>();
        t.text = label;
        return button;
    }

    public void OnClose()
    {
        // The server instance is kept after stopping, so SIMPLE_HTTP_SERVER can start it again
        // later.
        if (_httpServer != null)
        {
            _httpServer.Stop();
        }
        PopupPanelManager.Current.HideCheatBox(this);
    }

    #region 'Functional Callback'

    public void onButtonClick(GameObject go)
    {
        // The action is chosen by the label text, not by the object. Any button whose first child
        // Text equals a case constant triggers that case.
        Text t = go.GetComponentInChildren<Text>();
        switch (t.text)
        {
            case REMOVE_DEFAULT_BIRD:
                // Removes the default-source bird from every MapAnimalArea found in the loaded
                // scenes.
                MapAnimalArea[] map = FindObjectsOfType<MapAnimalArea>();
                foreach (var it in map)
                {
                    it.RemoveMapBird(MapAnimalGenerateSource.Default);
                }
                break;
            case FABRIC_C_SHARP_CRASH:
                // ThrowNonFatal reports an error without stopping the app. Crash on the next case
                // makes the platform crash for real.
                Fabric.Crashlytics.Crashlytics.ThrowNonFatal();
                break;
            case FABRIC_PLATFORM_CRASH:
                Fabric.Crashlytics.Crashlytics.Crash();
                break;

            case USE_DIY_GAME_SERVER:
                // Only stores the URL in a static field. Nothing here restarts or reconnects.
                diyGameServerURL = _inputField.text;

                break;
            case DELETE_DOWNLOADED_ASSETS:
                // Downloads are stopped before the folder is removed, so nothing writes into it
                // while it is being deleted. The quit alert appears only if the folder existed.
                AssetBundleManager.Instance.StopDownloadMissingAssets(false);

                if (Directory.Exists(AssetBundleManager.Instance.localAssetsPath))
                {
                    Directory.Delete(AssetBundleManager.Instance.localAssetsPath, true);
                    GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ServerUrlChanged,
                                                           "All downloaded assets deleted. Please restart the game.");
                }
                break;
            case UNLOAD_AB:
                // The bundle name comes from the input field. The second argument is passed as
                // true.
                AssetBundleManager.Instance.UnloadBundle(_inputField.text, true);
                break;
            case SET_GROUP:
                SetGroupId();
                break;
            case CHANGE_TUTOR_REPEAT:

                // Toggles the tutorial debug flag. A second click restores the previous value.
                GameConfig.Instance.debugTutor = !GameConfig.Instance.debugTutor;
                break;
            case CHANGE_TUTOR_ENABLE:
                GameConfig.Instance.enableTutor = !GameConfig.Instance.enableTutor;
                break;
            case CHANGE_MAXOPENLEVEL:
                // Convert.ToInt32 throws on non-numeric text, so the maximum opened level is
                // changed only by valid integer input.
                LevelSetConfig.Current.MaxOpenedLevel = Convert.ToInt32(_inputField.text);
                break;
            case ASSIGN_BIRD_TYPE:
                BonusDataManager.Instance.Cheat_ASSIGN_BIRD_TYPE(_inputField.text);
                break;
            case UNLOCK_LV:
                UnlockLv();
                break;
            case SET_TUTO:
                SetTutorial();
                break;
            case CHANGE_SERVER:
                // Flips the server choice, drops only client-side friend data, then quits with an
                // alert so the next launch uses the other server.
                GameConfig.useCheatServer = !GameConfig.useCheatServer;
                //只清除客户端的数据
                GameManager.Instance.User.ClearFriendModels();
                GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ServerUrlChanged,
                                                       "Change Server Url");
                break;

            case SPEED_UP:
                // Adds 1 to timeScale each click. For example, 0.5 becomes 1.5 and 2 becomes 3.
                float speedUp = Time.timeScale + 1.0f;
                Time.timeScale = speedUp;
                levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;
                break;
            case SPEED_DOWN:
                float speedDwon = Time.timeScale;
                // Above 2, timeScale drops by 1. At 2 or below it is halved. So 4 becomes 3, 2
                // becomes 1, and 1 becomes 0.5, and it never reaches zero.
                if (speedDwon / 2 > 1.0f)
                {
                    speedDwon -= 1.0f;
                }
                else
                {
                    speedDwon /= 2;
                }
                Time.timeScale = speedDwon;
                levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;

                break;
            case ADD_STAR:
                GameManager.Instance.User.StarInfo.AddStar(50, TrackGotSource.Cheat);
                break;
            case RESET_STAR:
                // Reducing by the current star count leaves zero stars. RESET_CASH below does the
                // same for cash.
                GameManager.Instance.User.StarInfo.ReduceStar(GameManager.Instance.User.StarInfo.Star, UseStarSourceType.Cheat);
                break;
            case ADD_CASH:
                GameManager.Instance.User.AddCash(10000, TrackGotSource.Cheat);
                break;
            case ADD_LIFE:
                GameManager.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.Cheat, false);
                break;
            case MINUS_LIFE:
                GameManager.Instance.User.EnergyStatus.ReduceEnergy(1);
                break;
            case GET_SKIN:
                // The skin id is taken as typed. The trailing true is passed straight through to
                // GetSkin.
                GameManager.Instance.User.GetSkin(_inputField.text, TrackGotSource.Cheat, true);
                break;
            case TASK_UNLOCK_CHAR_CHECK:
                // Runs two config consistency checks: tasks against characters, then characters
                // against task unlocks.
                TaskConfig.Current.CheckCharacterConfig();
                CharacterInfoConfig.Current.CheckTaskUnlock();
                break;
            case PLAY_LEVEL:
                PlayLevel();
                break;
            case LEVEL_DIFF_PANEL:
                PopupPanelManager.Current.ShowLevelDiffControlCheatBox();
                break;
            case LEVEL_DIFF_INFO:
                LevelDiffInfoUI.instance.SwitchVisibleState();
                break;
            case SHOW_GAMEOBJECT:
                // An empty name is skipped. GameObject.Find takes a name or a hierarchy path and
                // returns the first match.
                string goName = _inputField.text;
                if (goName != string.Empty)
                {
                    GameObject foundObject = GameObject.Find(goName);
                    if (foundObject != null)
                    {
                        foundObject.SetActive(true);
                    }
                }
                break;
            case HIDE_GAMEOBJECT:
                string goName2 = _inputField.text;
                if (goName2 != string.Empty)
                {
                    GameObject foundObject = GameObject.Find(goName2);
                    if (foundObject != null)
                    {
                        foundObject.SetActive(false);
                    }
                }
                break;
            case PLAY_Next_LEVEL:
                LevelRobot.Instance.PlayNextLevel();
                break;
            case CLOSE_CHEAT:
                // Deletes the local cheat data file only when an MTCheat instance exists.
                if (QuabeRex.MTCheat.Instance != null)
                {
                    QuabeRex.MTCheat.Instance.DeleteLocalDataFile();
                }
                break;

            case RESTART_CURRENT_LEVEL:
                GameManager.Instance.GotoLevelScene(GameManager.Instance.currLevel);
                break;

            case SET_MOVES:
                SetMoves();
                break;

            case SHUFFLE:
                LevelController levelCtrler = LevelController.Current;
                // The shuffle only runs while the level accepts input. Guide actions are stopped
                // first so no hint stays on the reshuffled board. The panel closes either way.
                if (levelCtrler != null && levelCtrler.IsOperatable(true))
                {
                    levelCtrler.StopGuideActions();
                    levelCtrler.DoShuffle();
                }
                OnClose();
                break;

            case COMBO:
                // Only stores the text in the static comboAnim. No level action runs here.
                comboAnim = _inputField.text;
                break;

            case NOTIVE_SWAP:

                LevelController levelCtrler1 = LevelController.Current;
                if (levelCtrler1 != null && levelCtrler1.IsOperatable(true))
                {
                    // Picks a random swappable pair inside the grid's active range. The panel
                    // closes only when a pair was found and its hint shown.
                    SwapablePair pair = Engine.Instance.GetRandomSwapablePairs(Engine.Instance.grid, Engine.Instance.grid.activeRange);
                    if (pair != null)
                    {
                        levelCtrler1.ShowSwapHintAnim(pair);
                        OnClose();
                    }

                }
                break;

            case RESET_CASH:
                // Removes the whole cash balance under the cheat source, with "-1" as the final
                // argument.
                GameManager.Instance.User.ReduceCash(GameManager.Instance.User.Cash, UseCashSourceType.Cheat, "-1");
                break;
            case ADD_STRIPE:
                // Each add button grants 10 of its start prop. The reset buttons below remove
                // exactly the current count returned by GetStartProp.
                GameManager.Instance.User.AddStartProp(StartPropType.Stripe, 10, TrackGotSource.Cheat);
                break;
            case ADD_SQUARE:
                GameManager.Instance.User.AddStartProp(StartPropType.Square, 10, TrackGotSource.Cheat);
                break;
            case ADD_COLOR:
                GameManager.Instance.User.AddStartProp(StartPropType.ColorBomb, 10, TrackGotSource.Cheat);
                break;

            case RESET_STRIPE:
                GameManager.Instance.User.ReduceStartProp(StartPropType.Stripe, GameManager.Instance.User.GetStartProp(StartPropType.Stripe, true), TrackGotSource.Cheat);
                break;
            case RESET_SQUARE:
                GameManager.Instance.User.ReduceStartProp(StartPropType.Square, GameManager.Instance.User.GetStartProp(StartPropType.Square, true), TrackGotSource.Cheat);
                break;
            case RESET_COLOR:
                GameManager.Instance.User.ReduceStartProp(StartPropType.ColorBomb, GameManager.Instance.User.GetStartProp(StartPropType.ColorBomb, true), TrackGotSource.Cheat);
                break;

            case ADD_SPOON:
                // In-level props follow the same pattern: +10 per click, and reset removes the
                // current amount.
                GameManager.Instance.User.AddProp(PropsType.Spoon, 10, TrackGotSource.Cheat);

                break;
            case RESET_SPOON:
                GameManager.Instance.User.ReduceProp(PropsType.Spoon, GameManager.Instance.User.GetProp(PropsType.Spoon, true), TrackGotSource.Cheat);

                break;

            case ADD_BROOM:
                GameManager.Instance.User.AddProp(PropsType.Broom, 10, TrackGotSource.Cheat);
                break;
            case RESET_BROOM:
                GameManager.Instance.User.ReduceProp(PropsType.Broom, GameManager.Instance.User.GetProp(PropsType.Broom, true), TrackGotSource.Cheat);
                break;

            case ADD_GLOVE:
                GameManager.Instance.User.AddProp(PropsType.Glove, 10, TrackGotSource.Cheat);
                break;
            case RESET_GLOVE:
                GameManager.Instance.User.ReduceProp(PropsType.Glove, GameManager.Instance.User.GetProp(PropsType.Glove, true), TrackGotSource.Cheat);
                break;

            case SHOW_JAM_WIN:
                // Both cheat results close the panel at once so the level's end flow is not
                // covered.
                LevelController.Current.CheatShowJammingWin();
                OnClose();
                break;
            case WIN_GAME:
                LevelController.Current.CheatWin();
                OnClose();
                break;

            case SET_SEED:
                try
                {
                    // On non-numeric input the field is rewritten with the current debug seed. For
                    // example, "abc" leaves debugSeed unchanged and shows its value.
                    LevelController.diffCtrler.debugSeed = Convert.ToInt32(_inputField.text);
                }
                catch (Exception)
                {
                    _inputField.text = LevelController.diffCtrler.debugSeed.ToString();
                }
                break;
            case CHANGE_CONTROL_CHARACTOR:
                // The character id is stored as typed, without checking that it exists.
                MapManager.Current.currControlCharactorId = _inputField.text;
                break;
            case FORCE_ACTIVE_MAPPOINT:
                string targetid = _inputField.text;
                if (MapManager.Current != null)
                {
                    // A missing point logs and clears Active_MapPoint. A locked point only logs,
                    // keeping any earlier selection.
                    MapPoint point = MapManager.Current.GetPoint(targetid);
                    if (point == null)
                    {
                        MTDebug.LogError("当前场景不存在点 ： " + targetid);
                        Active_MapPoint = null;
                    }
                    else
                    {
                        if (!point.IsUnlock())
                        {
                            MTDebug.LogError("改点未达到激活任务条件");
                        }
                        else
                        {
                            // Every character the point controls must already be loaded. The first
                            // missing one logs and returns from onButtonClick, so Active_MapPoint
                            // is not set.
                            for (int i = 0; i < point.charactorIds.Length; i++)
                            {
                                string id = point.charactorIds[i];
                                if (!MapManager.Current.Charactors.ContainsKey(id))
                                {
                                    MTDebug.LogError(string.Format("要激活的点{0}要控制的角色{1}未加载", point.id, id));
                                    return;
                                }
                            }
                            Active_MapPoint = point;
                        }

                    }
                }
                break;

            case CHANGE_CHEAT_VIEW_ACTIVE:
                Cheat.Current.ShowView = !Cheat.Current.ShowView;
                break;
            case CHANGE_CHEAT_INFO_ACTIVE:
                Cheat.Current.ChangeInfoActive();
                break;
            case CHANGE_UNLIMITED_ENERGY_TIME:
                // The amount is added, and then the unlimited-energy state is recalculated so the
                // change takes effect right away.
                int add = Convert.ToInt32(_inputField.text);
                GameManager.Instance.User.EnergyStatus.AddUnLimitTime(add, TrackGotSource.Cheat);
                GameManager.Instance.User.EnergyStatus.UpdateUnlimitedEnergyTime(TrackGotSource.Cheat);
                break;
            case SHOW_CELL_DIRECTION:
                LevelController.Current.CheatShowDirection();
                OnClose();
                break;
            case SHOW_MULTIDROP_INFO:
                string multiDropInfo;
                // The message depends on what exists: the generator's debug text, or a note that
                // the multi-drop mode or the generator is absent.
                LevelModel level = LevelController.Current.level;
                ItemGeneratorManager itemMgr = level.ItemGeneratorManager;
                if (itemMgr != null)
                {
                    var mode = itemMgr.multiDropMode;
                    if (mode != null)
                    {
                        multiDropInfo = mode.GetDebugInfo();
                    }
                    else
                    {
                        multiDropInfo = "MultiDropMode not Found !!!";
                    }
                }
                else
                {
                    multiDropInfo = "Cannot find new Generator !!!";
                }

                commonText.text = multiDropInfo;

                break;
            case NOT_SAVE_USER_DATA:
                // One-way switch. Nothing in this class sets saveUserData back to true while the
                // app runs.
                saveUserData = false;
                break;
            case SYNC_USER_DATA:
                // Marks user data dirty so the normal sync sends it. It does not upload here
                // directly.
                GameManager.Instance.MarkUserDataSyncIsDirty();
                break;
            case CHANGE_USER_FAILED:
                // Toggles the public pullUserFailed flag on each click.
                pullUserFailed = !pullUserFailed;
                break;
            case CHECK_TUTOR_IMAGE:
                string tutorImageMessage;
                // A passing check shows its message for 1.5 seconds. A failing one passes -1 as
                // the duration.
                if (TutorManager.Instance.CheckTutorImage(out tutorImageMessage))
                {
                    PromptInfo.Current.ShowPrompt(tutorImageMessage, 1.5f);
                }
                else
                {
                    PromptInfo.Current.ShowPrompt(tutorImageMessage, -1f);
                }
                break;
            case RESET_USER_DATA_LOCAL:
                // Resets the local user and the video-ads config, clears the sync chooser's data,
                // then quits with an alert so nothing runs on the cleared state.
                GameManager.Instance.User.Reset();
                GameManager.Instance.User.videoAdsModel.config.ResetForCheat();
                UserSyncChooseBox.ResetData();
                GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ResetUserData, "Reset User Data Only Local");
                break;
            case FINISH_TASK:
                // Task finishing is refused in a level scene, because it refreshes the map views
                // below.
                if (GameManager.Instance.CurrSceneType == SceneType.LevelScene)
                {
                    return;
                }

                // Logging is switched off while tasks finish recursively and restored afterwards
                // to whatever it was before, not forced on.
                var openLog = Debug.logger.logEnabled;
                Debug.logger.logEnabled = false;
                SetTaskFinishStatus(_inputField.text);

                MapManager.Current.UpdateViews(false);

                // Fires the wishing-tree refresh event after the map views update, matching what
                // the confirm path in SetTaskFinishStatus does.
                EventManager.ExecuteEvent("WishingTree_ReFrush_Event");

                Debug.logger.logEnabled = openLog;
                break;
            case CHANGE_VIEW_ALL_SKINS:
                QuabeRex.Singleton<GameManager>.Instance.viewAllSkins = !QuabeRex.Singleton<GameManager>.Instance.viewAllSkins;
                break;
            case GOT_ALL_SKINS:
                var openLog2 = Debug.logger.logEnabled;
                Debug.logger.logEnabled = false;
                // Grants every variant of every skin, with ids built as skin id + "_" + variant
                // key. For example, skin "a" with keys 1 and 2 gives "a_1" and "a_2". Logging is
                // muted meanwhile.
                foreach (KeyValuePair<string, SkinItem> kvp in SkinConfig.Current.skinItems)
                {
                    var skins = SkinConfig.Current.GetSkinInfoItemsBySkinID(kvp.Key);
                    foreach (KeyValuePair<int, SkinInfoItem> kkvp in skins)
                    {
                        GameManager.Instance.User.GetSkin(kvp.Value.id + "_" + kkvp.Key, TrackGotSource.Cheat, true);
                    }
                }
                Debug.logger.logEnabled = openLog2;
                break;
            case VID_VISIT:
                // Starts a visit to the user id typed in the field.
                HopEnvController.Current.StartVisit(_inputField.text);
                break;
            case CHANGE_CONTROL_CHARACTOR_MOVE:
                // Flips the public static cheatMove flag.
                cheatMove = !cheatMove;
                break;
            case CUTSCENE_TUTOR_COMPLETE:
                // Marks tutorial ids 0 to 49 as completed, one call per id.
                for (int i = 0; i < 50; i++)
                {
                    GameManager.Instance.User.AddCompletedTutorialId(i);
                }
                break;
            case CHECK_MAPCONFIG:
                MapConfigCheck();
                break;
            case RESET_GIFT_INDEX:
                GameManager.Instance.User.StarInfo.GiftIndex = 0;
                break;

            case SIM_ROOM_COMPLETE:
                // Run as a coroutine because the screenshot has to wait for the end of the frame.
                StartCoroutine(TakeScreenShot());
                break;
            case SET_WISHING_TREE_TAPS_COUTN:
                // The refresh event fires after the count is written, so the tree reads the new
                // value.
                SetWishingTreeTapsCount();
                EventManager.ExecuteEvent("WishingTree_ReFrush_Event");
                break;
            case TEST_NOTI:
                string timeIndex = _inputField.text;
                // The input is the test notification index. Non-numeric text makes Convert.ToInt32
                // throw.
                int index = Convert.ToInt32(timeIndex);
                QuabeRex.Singleton<NotificationManager>.Instance.TestNotification(index);

                break;
            case SET_NOTIFICATION:
                int timet = 10;
                // The input is decoded with MiscUtils.DecodeUTF16 before it is split.
                // ADD_UNICODE_PREFIX below appends the five characters "\U000" to the field.
                string noticontent = MiscUtils.DecodeUTF16(_inputField.text);

                // A trailing number after the last space becomes the delay. "hello world 30" sends
                // "hello world" with 30, and "hello" sends "hello" with the default 10. "hello "
                // and "hello abc" keep the whole text with 10.
                int timeindex = noticontent.LastIndexOf(' ');
                if (timeindex > 0 && timeindex < noticontent.Length - 1)
                {
                    string timestr = noticontent.Substring(timeindex + 1);
                    int dtime = 0;
                    if (int.TryParse(timestr, out dtime))
                    {
                        timet = dtime;
                        noticontent = noticontent.Substring(0, timeindex);
                    }
                }

                QuabeRex.Singleton<NotificationManager>.Instance.ScheduleLocalNotification(-1, noticontent, timet);
                OnClose();
                break;
            case ADD_UNICODE_PREFIX:
                _inputField.text += "\\U000";
                break;
            case SHOW_ACHIVEMENT:
                QuabeRex.Singleton<UnitySocial>.Instance.ShowAchievementsUI();
                break;
            case ADD_UNLIMITED_START_PROP:
                string str = _inputField.text;
                // Expects exactly "type:value" with two integers, as in "2:1800". Anything else
                // shows the format alert and returns before granting.
                string[] strArray = str.Split(':');
                int type = 1;
                int propValue = 0;
                if (strArray.Length != 2 || (!int.TryParse(strArray[0], out type)) || (!int.TryParse(strArray[1], out propValue)))
                {
                    AlertInfo info = new AlertInfo();
                    info.content = string.Format("\n举例：\n1:60为增加条纹炸弹1分钟\n2:1800为增加方炸弹三十分钟\n3:-60为减少彩虹炸弹一分钟\n");
                    PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
                    return;
                }
                else
                {
                    StartPropType propType = StartPropType.Stripe;
                    // Type 1 is Stripe, 2 is Square and 3 is ColorBomb. Any other integer stays
                    // Stripe, so "5:10" grants Stripe with value 10.
                    if (type == 1)
                    {
                        propType = StartPropType.Stripe;
                    }
                    else if (type == 2)
                    {
                        propType = StartPropType.Square;
                    }
                    else if (type == 3)
                    {
                        propType = StartPropType.ColorBomb;
                    }
                    // The grant goes through the normal award path as an unlimited-start-prop
                    // item, so negative values, as the format help shows, are passed on unchanged.
                    SystemAwardItem item = new SystemAwardItem(SysteItemType.UnlimitedStartProp, propType, propValue);
                    GameManager.Instance.User.GetAward(item, TrackGotSource.Cheat);
                    break;
                }
            case SHOW_ADDFIVE_TURNPLATE:
                // The flag is raised before the box opens, so the box can already see it when it
                // is shown.
                addFiveTurnplateOpenFromCheat = true;
                PopupPanelManager.Current.ShowAddFiveTurnplateBox();
                break;
            case STOP_AB_DOWNLOAD:

                AssetBundleManager.Instance.stopDownloadForCheat = !AssetBundleManager.Instance.stopDownloadForCheat;
                break;
            case SIMPLE_HTTP_SERVER:
                // The server is rooted at persistentDataPath on port 8888. It is created once and
                // started only if it is not already running.
                if (_httpServer == null)
                {
                    _httpServer = new SimpleHTTPServer(Application.persistentDataPath, 8888, 1);
                }
                if (!_httpServer.IsRunning)
                {
                    _httpServer.Start();
                }
                break;
            case SET_GIFT_CD:
                GoodNeighbourIAPConfig.Instance.Cheat_ScaleColdDownTime(_inputField.text);
                break;
            case ADDLOCALMAIL:
                // Empty input adds the built-in test mail. Otherwise the text is passed to
                // MailManager.CheatMail.
                if (string.IsNullOrEmpty(_inputField.text))
                {
                    MailManager.TestMail();
                }
                else
                {
                    MailManager.CheatMail(_inputField.text);
                }
                break;
            case ADD_VERION_UPDATE_MAIL:
                // Removing the current version from the rewards list, then clearing the mail
                // manager's GameVersion, lets the version-update mailbox action registered here
                // run again.
                if (GameManager.Instance.User.VersionRewardsList.Contains(CommonConfig.GameVersion))
                {
                    GameManager.Instance.User.VersionRewardsList.Remove(CommonConfig.GameVersion);
                }

                OrderActionManager.RegisterAction(new OrderActionVersonUpdateMailBox());

                MailManager.current.GameVersion = string.Empty;

                break;
            case CHANGE_SKIN_PLAY_ANIM:
                changeSkinPlayAnim = !changeSkinPlayAnim;
                break;
            case Show_Video_ADS:
                // A rewarded ad is shown only when one is cached. Otherwise the click does
                // nothing; CACHE_ADS loads one.
                if (HopVideoAds.instance.IsCachedRewarded())
                {
                    HopVideoAds.instance.ShowRewardedAds(succ => { }, string.Empty, true);
                }
                break;
            case Show_ADS_INTERSTITIAL:
                // With no cached interstitial, the click starts loading one instead, so a second
                // click can show it.
                if (HopVideoAds.instance.IsCachedInterstitial())
                {
                    HopVideoAds.instance.ShowInterstitialCheat(succ => { });
                }
                else
                {
                    HopVideoAds.instance.LoadInterstitial();
                }
                break;
            case FORCE_IGNORE_ADS_CALLBACK:
                // Both ad flags are toggles. Each click flips the current value on the shared ads
                // instance.
                HopVideoAds.instance.simulateAdsStuck = !HopVideoAds.instance.simulateAdsStuck;
                break;
            case CLOSE_ADS_AUTO_CACHE:
                HopVideoAds.instance.blockAutoCache = !HopVideoAds.instance.blockAutoCache;
                break;
            case CACHE_ADS:
                HopVideoAds.instance.LoadRewardedAd();
                break;
            case AUTO_PLAY_CUTSCENE:
                CutsceneSim.StartPlay(_inputField.text);
                break;
            case TEST_SWEARWORD_BETA:
                // Runs the input through the beta swear-word filter and shows the returned text in
                // an OK alert.
                var mfret = SwearWordsConfig.Current.SwearWordsFilter_beta(_inputField.text);
                AlertInfo alertinfo = new AlertInfo();
                alertinfo.content = mfret;
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, alertinfo, AlertType.OK);
                break;
            case CONSOLE_ID:
                ConsoleId();
                break;
            case DAILYBONUS_OPEN:
                // DAILYBONUS_OPEN and OPEN_LEVEL_SOFT_TUTORIAL only switch their statics on.
                // Nothing in this class turns them off.
                dailyBonusAlwaysOpen = true;
                break;
            case OPEN_LEVEL_SOFT_TUTORIAL:
                {
                    openLevelSoftGuide = true;
                }
                break;
            case CHECK_SKINSCONFIG:
                CheckGameConfig.CheckAreaId();
                break;
            case CHANGE_TEST_BUBBLE_INDEX:
                int specifyIndex;
                // Non-numeric input passes -1 as the test index.
                if (int.TryParse(_inputField.text, out specifyIndex))
                {
                    TestSpeechBubble.Curr.SetTestIndex(specifyIndex);
                }
                else
                {
                    TestSpeechBubble.Curr.SetTestIndex(-1);
                }
                break;
            case SET_EDIROT_VERSION:
                // The input is parsed twice: once for the log line and once for the assignment.
                // Non-numeric text throws before CONF_DATA_VERSION changes.
                Debug.LogError(Int32.Parse(_inputField.text));
                GameConfig.CONF_DATA_VERSION = Int32.Parse(_inputField.text);
                break;
            case Check_Texture_Memory:
                ResourceCheckManager.Instance.Init(_inputField.text);
                break;
            case Run_Robot_Check_Texture_Memory:
                int levelIndex = 1;
                // Empty or non-numeric input runs the robot from level 1. TryParse writes 0 on
                // failure, so the branch restores 1. "5" starts at level 5.
                if (!string.IsNullOrEmpty(_inputField.text) && !int.TryParse(_inputField.text, out levelIndex))
                {
                    levelIndex = 1;
                }
                ResourceCheckManager.Instance.RunRobot(levelIndex);
                break;
            case SET_DAILY_PASS_LEVEL_COUNT:
                GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>().CheatSetDailyPassLevelCount(_inputField.text);
                break;
            case SET_PLAY_TIMES:
                int playTimes = 0;
                // Stores one less than the requested count, so the "+1 when not yet added" display
                // shows the typed number. For example, "3" stores 2. Non-numeric or zero input
                // stores 0. The panel closes before the level restarts.
                int.TryParse(_inputField.text, out playTimes);
                GameManager.Instance.CurrLevelStatus.PlayCount = Mathf.Max(0, playTimes - 1);
                UpdateSeedInfo();
                OnClose();
                LevelController.Current.CheatRestart();
                break;
            case CHANGE_LEVEL_ROBOTSTATE:
                LevelRobot.Instance.SwitchVisibleState();
                break;
            case SHOW_COORD:
                if (LevelController.Current != null)
                {
                    LevelController.Current.CheatChangeCoord();
                }
                break;
            case FAKE_USER_CHOOSE:
                // Serializes the current user in full server form, parses that JSON back, and
                // caches it as the server copy, so the sync chooser sees the local data as the
                // server's.
                UserSyncChooseBox.UpdateCacheServerJS(QuabeRex.Utils.MTJSON.Deserialize(GameManager.Instance.User.SerializeToJson(UserDataSerializeType.ServerFull).ToString(), true));
                OnClose();
                break;
            case BALLOON_ADD_BOMB:
                // Only acts while the balloon activity is Started. Non-numeric input sets the bomb
                // cache to 0.
                var act1 = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BalloonActivityController>(ActivityType.DailyEvent_Balloon_A, false);
                if (act1 != null && act1.GetPeriod() == ActivityPeriod.Started)
                {
                    var model1 = act1.GetUserModel() as BalloonActivityUserModel;
                    int bombCache = 0;
                    int.TryParse(_inputField.text, out bombCache);
                    model1.bombCache = bombCache;
                    act1.OnFinishedEnterMapScene(GameManager.Instance.User.CurrentMap, false);
                    // A negative cache also clears the last shown rank and index and rebuilds the
                    // rank list.
                    if (bombCache < 0)
                    {
                        model1.lastShownRank = 0;
                        model1.lastShowIndex = 0;
                        model1.RefreshRankList();
                    }
                    OnClose();
                }
                break;
            case STREAK_SET_COUNT:
                var act2 = QuabeRex.Singleton<ActivityManager>.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak, false);
                if (act2 != null && act2.GetPeriod() == ActivityPeriod.Started)
                {
                    int streakCount = 0;
                    int.TryParse(_inputField.text, out streakCount);
                    if (streakCount >= 0)
                    {
                        var model2 = act2.GetUserModel() as LuckyStreakActivityUserModel;
                        // The old count is saved as lastStreakCount before being replaced.
                        // Negative input is ignored.
                        model2.lastStreakCount = model2.streakCount;
                        model2.streakCount = streakCount;
                        act2.OnFinishedEnterMapScene(GameManager.Instance.User.CurrentMap, false);
                        OnClose();
                    }
                }
                break;
            case REFRESH_MAP_DUCKS:
                // Only during the Started period: hides, regenerates and shows the ducks, then
                // clears today's count and the max-count alert flag.
                if (QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_Ducks) == ActivityPeriod.Started)
                {
                    FindDucksActivityMapDucksManager.instance.HideDucks(false);
                    FindDucksActivityMapDucksManager.instance.Refresh();
                    FindDucksActivityMapDucksManager.instance.ShowDucks();
                    QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCountOneDay = 0;
                    QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).hasAlertedMaxDuckCount = false;
                }
                break;
            case ADD_FOUND_DUCKS:
                if (QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_Ducks) == ActivityPeriod.Started)
                {
                    int value;
                    int.TryParse(_inputField.text, out value);
                    // Only positive amounts are added. Both the daily count and the cache grow,
                    // then the controller recalculates counts and awards.
                    if (value > 0)
                    {
                        QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCountOneDay += value;
                        QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCache += value;
                        QuabeRex.Singleton<ActivityManager>.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks, false).UpdateDucksCountAndCheckSendAwards();



                        int displayCount = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCount;
                        // The entry shows progress within a group of five. For example, 12 total
                        // ducks display as 2.
                        displayCount %= 5;
                        FindDucksActivityEntry.Instance.SetDisplayCount(displayCount);
                        OnClose();
                    }
                }
                break;
            case ADD_TOY_CAR_SCORE:
                if (QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.ToyCarEvent) == ActivityPeriod.Started)
                {
                    int value;
                    int.TryParse(_inputField.text, out value);
                    // Positive scores only. The personal awards log is updated right after, so
                    // award progress follows the new score.
                    if (value > 0)
                    {
                        QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent).score += value;
                        QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent).UpdatePersonalAwardsLog();

                        OnClose();
                    }
                }
                break;
            case SET_FAKE_FRIENDS:
                int count = -1;
                // int.TryParse writes 0 on failure, so empty or non-numeric input passes 0, not
                // the initial -1.
                int.TryParse(_inputField.text, out count);
                MapUISocial.SetFakeFriendsCount(count);
                break;
            case COLLECT_AWARDS_VIEW:

                // Builds a demo award list from the Halloween tier-3 awards plus one of each basic
                // reward type and shows it, under the toy-car source type, with no chest.
                List<SystemAwardItem> itemList = new List<SystemAwardItem>();
                itemList.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                itemList.Add(new SystemAwardItem(SysteItemType.Prop, UserModel.GetSystemItemSubtype(SysteItemType.Prop, "Spoon"), 1));
                itemList.Add(new SystemAwardItem(SysteItemType.Diamond, string.Empty, 1));
                itemList.Add(new SystemAwardItem(SysteItemType.UnlimitEnergy, string.Empty, 30));
                itemList.Add(new SystemAwardItem(SysteItemType.Energy, string.Empty, 1));
                itemList.Add(new SystemAwardItem(SysteItemType.Star, string.Empty, 1));
                itemList.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "Stripe"), 1));
                itemList.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "Square"), 1));
                itemList.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "ColorBomb"), 1));
                PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(itemList, RewardBoxSourceType.ToyCarActivity, null));
                break;
            case COLLECT_AWARDS_VIEW_WITHOUT_GET_REWARDS:
                {
                    List<SystemAwardItem> itemList2 = new List<SystemAwardItem>();
                    itemList2.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                    itemList2.AddRange(HalloweenActivityConfig.Current.GetAwards(3));


                    SystemAwardItem item6 = new SystemAwardItem(SysteItemType.Diamond, string.Empty, 1);
                    SystemAwardItem item7 = new SystemAwardItem(SysteItemType.UnlimitEnergy, string.Empty, 30);
                    SystemAwardItem item8 = new SystemAwardItem(SysteItemType.Star, string.Empty, 1);
                    itemList2.Add(new SystemAwardItem(SysteItemType.Prop, UserModel.GetSystemItemSubtype(SysteItemType.Prop, "Spoon"), 1));
                    itemList2.Add(item6);
                    itemList2.Add(item7);
                    itemList2.Add(new SystemAwardItem(SysteItemType.Energy, string.Empty, 1));
                    itemList2.Add(item8);
                    itemList2.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "Stripe"), 1));
                    itemList2.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "Square"), 1));
                    itemList2.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "ColorBomb"), 1));

                    // Each property view gets a float.MaxValue delay holding that item's amount,
                    // so the on-screen totals are held back while the view plays.
                    var coinVP = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item6.num);
                    var energyVP = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item7.num, 0));
                    var starVP = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, item8.num);

                    PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(itemList2,
                        coinVP,
                        energyVP,
                        starVP,
                        RewardBoxSourceType.ToyCarActivity,
                    null,
                    "TestIntroduce",
                    true,
                    // title
                    "TestTitle",
                    "Assets/Art/AbResources/Activity/DailyEventSnowBall/ActorSpineAward.prefab",
                    string.Empty));
                }
                break;
            case COLLECT_AWARDS_VIEW_WITH_GET_REWARDS:
                // Shows the gift view with the Halloween tier-3 awards added twice, plus start
                // props, energy and 100 of each unlimited start prop.
                List<SystemAwardItem> itemList3 = new List<SystemAwardItem>();
                itemList3.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                itemList3.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                itemList3.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "Stripe"), 1));
                itemList3.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "Square"), 1));
                itemList3.Add(new SystemAwardItem(SysteItemType.StartProp, UserModel.GetSystemItemSubtype(SysteItemType.StartProp, "ColorBomb"), 1));
                itemList3.Add(new SystemAwardItem(SysteItemType.Energy, string.Empty, 1));
                itemList3.Add(new SystemAwardItem(SysteItemType.UnlimitedStartProp, UserModel.GetSystemItemSubtype(SysteItemType.UnlimitedStartProp, "Stripe"), 100));
                itemList3.Add(new SystemAwardItem(SysteItemType.UnlimitedStartProp, UserModel.GetSystemItemSubtype(SysteItemType.UnlimitedStartProp, "Square"), 100));
                itemList3.Add(new SystemAwardItem(SysteItemType.UnlimitedStartProp, UserModel.GetSystemItemSubtype(SysteItemType.UnlimitedStartProp, "ColorBomb"), 100));
                OpenGiftView.Data data = new OpenGiftView.Data(itemList3, "UIRewardAnimation/DeepLinkAward", null, null, null,
                    "testIntroduce",
                    true,
                    // title
                    "TestTitle",
                    "Assets/Art/AbResources/Activity/DailyEventSnowBall/ActorSpineAward.prefab",
                    string.Empty);
                PopupPanelManager.Current.ShowOpenGiftView(data);
                break;
            //-----------独立模块
            case LEVEL_OVEN_COMPELETE:
                // Completes the baking event in the level log. The oven UI is updated too, when
                // one is on screen.
                LevelController.Current.levelLog.CheatCompeleteBakingEvent();
                if (LevelOvenUI.current != null)
                {
                    LevelOvenUI.current.CheatCompelete();
                }
                break;
            case USER_MODEL_MONITOR:
                // Switches the user-data monitor by calling its SwitchSelf.
                QuabeRex.Singleton<UserDataMonitor>.Instance.SwitchSelf();
                break;
            case ADD_ICECREAM:
                if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.DailyEvent_FoodTruck_B) == ActivityPeriod.Started)
                {
                    int value;
                    int.TryParse(_inputField.text, out value);
                    if (value > 0)
                    {
                        FoodTruckActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B, false);
                        for (int i = 0; i < value; i++)
                        {
                            controller.AddFood();
                        }
                        OnClose();
                    }
                }
                break;
            case SET_CAKE_TYPE:
                if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.HappyCooking) == ActivityPeriod.Started)
                {
                    int value;
                    int.TryParse(_inputField.text, out value);
                    // Only cake groups 1 to 5 are accepted. The value goes into the controller's
                    // cheat override and the panel closes.
                    if (value >= 1 && value <= 5)
                    {
                        BakeActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BakeActivityController>(ActivityType.HappyCooking, false);
                        controller.cakeGroupForCheat = value;
                        OnClose();
                    }
                }
                break;
            case SET_CAKE_COUNT_CUR_DAY:
                if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.HappyCooking) == ActivityPeriod.Started)
                {
                    int value;
                    int.TryParse(_inputField.text, out value);
                    // Non-numeric input writes 0. The max-count alert flag is cleared so the limit
                    // alert can appear again.
                    QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<BakeActivityUserModel>(ActivityType.HappyCooking).cakesCountOneDay = value;
                    QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<BakeActivityUserModel>(ActivityType.HappyCooking).hasAlertedMaxCakeCount = false;
                }
                break;
            case SHOW_DUCK_POINT:
                // Shows the duck points only when the duck manager exists. The panel closes in
                // both cases.
                if (FindDucksActivityMapDucksManager.instance != null)
                {
                    FindDucksActivityMapDucksManager.instance.CheatShowDuckPoints();
                }
                OnClose();
                break;

            case HALLOWEEN_LEVEL_WIN:
                HalloweenActivityController halloweenController = QuabeRex.Singleton<ActivityManager>.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A, false);
                // Both Halloween cheats need the controller. The panel closes whether or not it
                // exists.
                if (halloweenController != null)
                {
                    halloweenController.CheatWinLevelInMapScene();
                }
                OnClose();
                break;

            case HALLOWEEN_LEVEL_LOSE:
                HalloweenActivityController halloweenLoseController = QuabeRex.Singleton<ActivityManager>.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A, false);
                if (halloweenLoseController != null)
                {
                    halloweenLoseController.CheatLoseLevelInMapScene();
                }
                OnClose();
                break;

            case BOARDGAME_ADD_ROOL:
                int passAwardCount = 0;
                // Calls the pass-level award once per requested roll. Non-numeric input gives 0
                // calls and sets gameBoardRoolNum to 1.
                if (!int.TryParse(_inputField.text, out passAwardCount))
                {
                    gameBoardRoolNum = 1;
                }
                BoardGameActivityController gameBoardController = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BoardGameActivityController>(ActivityType.BoardGame, false);
                if (gameBoardController != null)
                {
                    BoardGameActivityUserModel gameBoardModel = gameBoardController.GetUserModel() as BoardGameActivityUserModel;
                    for (int i = 0; i < passAwardCount; i++)
                    {
                        gameBoardController.GotPassLevelAward();
                    }
                }
                break;

            case BOARDGAME_SET_ROOL_NUM:
                // Non-numeric input stores 0 in the static roll number.
                if (!int.TryParse(_inputField.text, out gameBoardRoolNum))
                {
                    gameBoardRoolNum = 0;
                }
                break;

            case BOARDGAME_SET_POLICY:
                // The policy and the random pool are stored as raw strings in statics, with no
                // parsing here.
                gameBoardPolicy = _inputField.text;
                break;

            case BOARDGAME_SET_RANDOM_RES:
                gameBoardRandomRes = _inputField.text;
                break;

            case SNOWBALL_SET_BALL_NUM:
                // Both ball counts fall back to 0 on non-numeric input.
                if (!int.TryParse(_inputField.text, out snowBallBallNum))
                {
                    snowBallBallNum = 0;
                }
                break;

            case ANIMALBALL_SET_BALL_NUM:
                if (!int.TryParse(_inputField.text, out animalBallNum))
                {
                    animalBallNum = 0;
                }
                break;

            case SNOWBALL_SET_OPERATE_COUNT:
                int operateCount;
                // Negative counts are clamped to 0. Non-numeric input leaves the config value
                // unchanged.
                if (int.TryParse(_inputField.text, out operateCount))
                {
                    SnowBallActivityConfig.Instance.staticItem.operateCount = Math.Max(operateCount, 0);
                }
                break;
            case TIME_LIMITED_DECOR_ACTIVITY_ADD_INSPIRATION_200:
                // Grants 200 inspiration under the cheat source. The next case wipes it all.
                GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>().AddInspiration(200, AddInspirationSource.Cheat);
                break;
            case TIME_LIMITED_DECOR_ACTIVITY_CLEAR_INSPIRATION:
                GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>().ClearInspiration();
                break;
            case SPRING_TREE_ADD_WATER_100:
                // These two labels are matched here and perform no action.
                break;
            case SPRING_TREE_CLEAR_WATER:
                break;
            case SAVE_MONEY_ACTIVITY_ADD_GOLD:
                int goldNum = 0;
                // Empty or non-numeric input is ignored. So is a missing controller.
                if (!string.IsNullOrEmpty(_inputField.text) && int.TryParse(_inputField.text, out goldNum))
                {
                    var saveMoneyController = QuabeRex.Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.SaveMoney_B, false);
                    if (saveMoneyController != null)
                        saveMoneyController.AddGold(goldNum);
                }
                break;
            case ANIMAL_BALL_ADD_PLAYER_SCORE:
                int playerScore;
                if (!string.IsNullOrEmpty(_inputField.text) && int.TryParse(_inputField.text, out playerScore))
                {
                    var animalBallController = QuabeRex.Singleton<ActivityManager>.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent, false);
                    if (animalBallController != null)
                        animalBallController.AddCheatPlayerScore(playerScore);
                }
                break;
            case CLEAR_GDPR_FLAG:
                // All three consent keys are deleted, and then Save writes PlayerPrefs out so the
                // deletion persists even without a clean exit.
                PlayerPrefs.DeleteKey("GDPR.consentStatus");
                PlayerPrefs.DeleteKey("GDPR.userType");
                PlayerPrefs.DeleteKey("GDPR.termVersion");
                PlayerPrefs.Save();
                break;
            case SET_RANDOM_NPC_POINT:
                string npcPoint = _inputField.text;
                if (string.IsNullOrEmpty(npcPoint))
                {
                    AlertInfo npcInfo = new AlertInfo();
                    npcInfo.content = string.Format("请输入正确的点，格式是 两个被下划线连接的数字，例如：1_2");
                    PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, npcInfo, AlertType.OK);
                }
                else
                {
                    // Accepts exactly two integers joined by "_", such as "1_2", and stores the
                    // original string. "1_2_3" or "a_2" shows the format alert.
                    string[] npcPointArray = npcPoint.Split('_');
                    int pointX = 0;
                    int pointY = 0;
                    if (npcPointArray.Length == 2 && int.TryParse(npcPointArray[0], out pointX) && int.TryParse(npcPointArray[1], out pointY))
                    {
                        RandomNPCIdlePoint = npcPoint;
                    }
                    else
                    {
                        AlertInfo npcInfo = new AlertInfo();
                        npcInfo.content = string.Format("请输入正确的点，格式是 两个被下划线连接的数字，例如：1_2");
                        PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, npcInfo, AlertType.OK);
                    }
                }
                break;
            case FORCE_LEVEL_EDITOR_TRACK:
                // Sets the editor's static forceSendTrack flag to true. This class never clears
                // it.
                LevelEditorController.forceSendTrack = true;
                break;
            case SET_ABTEST_NEW_GRIND:
                SetGrindId();
                break;
            case LOG_LOTSOF_TEST_INFOS:
                LogAbTestInfos();
                break;
            case LOG_USER_GRIND_GROUP:
                LogUserABTestGrindAndGroup();
                break;
            case OPEN_SETTING_BOX:
                PopupPanelManager.Current.ShowSettingBox();
                break;
            case BRANCH_LEVEL_EVENT_ENERGY:
                BranchLevelEventSetEnergy(_inputField.text);
                break;
            case BRANCH_LEVEL_EVENT_WIN_COUNT:
                BranchLevelEventSetWinCount(_inputField.text);
                break;
            case SHOW_RATE_US:



                PopupPanelManager.Current.ShowEvaluationBox();





                break;
            case DOWNLOAD_SERVER_USER_FILE:
                {
                    // Calls LocalDataUploadManager.Download with no arguments.
                    LocalDataUploadManager.Download();
                }
                break;
            case DECRYPT_PLAYER_PREFS_FILE:
                {
                    // Reads the player prefs file using its own cryptor and writes the plain text
                    // next to it, in persistentDataPath, the same folder the HTTP server is rooted
                    // at.
                    var decryptedPrefs = FileUtil.SafeReadAllText(MTPlayerPrefs.path, MTPlayerPrefs.GetCryptor());
                    var decryptedPrefsPath = Path.Combine(Application.persistentDataPath, "PlayerPrefs_Decrypt.db");

                    FileUtil.SafeWriteAllText(decryptedPrefsPath, decryptedPrefs);
                }
                break;
            case OPEN_LOG:
                {
                    // Switches Unity's default logger on or off directly, so FINISH_TASK and
                    // GOT_ALL_SKINS restore whatever state these buttons left.
                    Debug.logger.logEnabled = true;
                }
                break;
            case CLOSE_LOG:
                {
                    Debug.logger.logEnabled = false;
                }
                break;

            case JUICER_EVENT_ADD_ELEMENTS:
                JuicerEventAddElements();
                break;
            case JUICER_EVENT_NEXT_SPECIAL:
                JuicerEventNextSpecialNPC();
                break;
            case JUICER_EVENT_TAKE_COUNT_REWARD:
                JuicerEventTakeCountReward();
                break;
            case JUICER_EVENT_CHANGE_SPECIAL_TIME:
                JuicerEventChangeSpecialTime();
                break;
            case DAILY_WIN_ADD_PAPER:
                {
                    int paperCount;

                    // Empty or non-numeric input, or a missing controller, leaves the sticker
                    // count unchanged.
                    if (!string.IsNullOrEmpty(_inputField.text) && int.TryParse(_inputField.text, out paperCount))
                    {
                        var jw_controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<DailyWinActivityController>(ActivityType.DailyWinEvent, false);
                        if (jw_controller != null)
                            jw_controller.SetPaperCountCheat(paperCount);
                    }
                }
                break;
            case DAILY_WIN_CLEAR_ALREADYPASS_LEVEL:
                {
                    var jw_controller =  QuabeRex.Singleton<ActivityManager>.Instance.GetController<DailyWinActivityController>(ActivityType.DailyWinEvent, false);
                    if (jw_controller != null)
                        jw_controller.ClearAlreadyPassLevelNum();
                }
                break;
            case OPEN_PRESENT_START_LEVEL:
                OpenPresentSetStartLevel(_inputField.text);
                break;
            case OPEN_PRESENT_LEVEL_PASSED:
                OpenPresentSetLevelPassed(_inputField.text);
                break;
            // Labels without a case do nothing.
            default:
                break;
        }
    }

    private void JuicerEventAddElements()
    {
        // The juicer controller and its user model are cast directly from the activity manager's
        // results.
        JuicerActivityController activity = (JuicerActivityController)QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.JuicerEvent, false);
        JuicerActivityUserModel userModel = (JuicerActivityUserModel)activity.GetUserModel();

        ElementColor[] colorGroup = new ElementColor[] { ElementColor.Red, ElementColor.Yellow, ElementColor.Green };

        string inputText = _inputField.text;
        // Expects three integers joined by dots, in the order red.yellow.green, for example
        // "100.50.0".
        string[] inputStrArray = inputText.Split('.');
        int[] inputIntNumArray = new int[colorGroup.Length];

        if (inputStrArray.Length != colorGroup.Length)
        {
            AlertInfo info = new AlertInfo();
            info.content = string.Format("\n输入格式：\n红色数量.黄色数量.绿色数量\n3个数字中间用.连接\n例如100.100.100\n");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
            return;
        }
        else
        {
            for (int i = 0; i < colorGroup.Length; i++)
            {
                // All three parts are parsed before anything is written, so bad input never leaves
                // the model half updated.
                if (!int.TryParse(inputStrArray[i], out inputIntNumArray[i]))
                {
                    AlertInfo info = new AlertInfo();
                    info.content = string.Format("\n输入格式：\n红色数量.黄色数量.绿色数量\n3个数字中间用.连接\n例如100.100.100\n");
                    PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
                    return;
                }
            }
        }
        // Existing colors are overwritten and missing ones added, so each of the three keys ends
        // with the typed amount.
        for (int i = 0; i < colorGroup.Length; i++)
        {
            if (userModel.elementsData.ContainsKey(colorGroup[i]))
            {
                userModel.elementsData[colorGroup[i]] = inputIntNumArray[i];
            }
            else
            {
                userModel.elementsData.Add(colorGroup[i], inputIntNumArray[i]);
            }
        }
        // After writing, the activity checks whether its map-scene view should appear
        // automatically on the current map.
        activity.CheckNoBlockMapSceneAutoShow(GameManager.Instance.User.CurrentMap);
    }

    private void JuicerEventTakeCountReward()
    {
        string inputText = _inputField.text;
        int inputIntNum = 0;
        if (!int.TryParse(inputText, out inputIntNum))
        {
            AlertInfo info = new AlertInfo();
            info.content = string.Format("\n请输入要达到的订单总数！\n");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
            return;
        }
        JuicerActivityController activity = (JuicerActivityController)QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.JuicerEvent, false);
        JuicerActivityUserModel userModel = (JuicerActivityUserModel)activity.GetUserModel();
        var rewards = JuicerActivityConfig.Current.juiceRewards;
        // Each reward's taken flag ends up equal to "input reaches its juice count". With tiers at
        // 10, 20 and 30 and an input of 25, the flags become true, true, false. The flag list is
        // indexed in step with the rewards.
        for (int i = 0; i < rewards.Count; i++)
        {
            if (userModel.rewardsTakenFlag[i] && inputIntNum < rewards[i].juiceCount)
            {
                userModel.rewardsTakenFlag[i] = false;
            }
            else if (inputIntNum >= rewards[i].juiceCount && !userModel.rewardsTakenFlag[i])
            {
                userModel.rewardsTakenFlag[i] = true;
            }
        }
        // The order total is written after the flags, so both reflect the same value.
        userModel.completedOrdersCount = inputIntNum;
    }

    private void JuicerEventChangeSpecialTime()
    {
        string inputText = _inputField.text;
        int inputIntNum = 0;
        if (!int.TryParse(inputText, out inputIntNum))
        {
            AlertInfo info = new AlertInfo();
            info.content = string.Format("\n请输入特殊NPC剩余时间！单位秒\n");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
            return;
        }
        JuicerActivityController activity = (JuicerActivityController)QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.JuicerEvent, false);
        JuicerActivityUserModel userModel = (JuicerActivityUserModel)activity.GetUserModel();
        for (int i = 0; i < userModel.npcDataProcessing.Count; i++)
        {
            JuicerActivityUserModel.JuiceNpc npc = userModel.npcDataProcessing[i];
            if (npc.IsSpecialNpc())
            {
                // The remaining time is replaced and the start is moved earlier by the same amount
                // the remaining time shrank. For example, 300 left and input 60 gives okTime 240.
                // A larger input moves the start later.
                int okTime = (int)npc.specialLeftTime - inputIntNum;
                npc.specialLeftTime = inputIntNum;
                npc.specialStartTime -= okTime;
            }
        }
    }

    private void JuicerEventNextSpecialNPC()
    {
        JuicerActivityController activity = (JuicerActivityController)QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.JuicerEvent, false);
        string inputText = _inputField.text;
        // Parses straight into the controller's field. On failure TryParse leaves 0 there before
        // the alert shows.
        if (!int.TryParse(inputText, out activity.nextSpecialNpc))
        {
            AlertInfo info = new AlertInfo();
            info.content = string.Format("\n请输入特殊NPC订单刷新数量！\n");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
            return;
        }
    }

    private void SetWishingTreeTapsCount()
    {
        string timeIndex = _inputField.text;
        int index = Convert.ToInt32(timeIndex);
        // Only positive counts are kept. Non-numeric text makes Convert.ToInt32 throw.
        if (index > 0)
        {
            wishingTapsCount = index;
            // Marks the wishing tree of the current map (House, Island or Downtown) as visited
            // once. Other maps only get the static count.
            if (GameManager.Instance.User.CurrentMap == MapType.House)
            {
                GameManager.Instance.User.GetDataModel<WishingTreeModel>().visitInfoAddDic[WishingTreeModel.WishTreeType.House] = 1;
            }
            else if (GameManager.Instance.User.CurrentMap == MapType.Island)
            {
                GameManager.Instance.User.GetDataModel<WishingTreeModel>().visitInfoAddDic[WishingTreeModel.WishTreeType.Island] = 1;
            }
            else if (GameManager.Instance.User.CurrentMap == MapType.Downtown)
            {
                GameManager.Instance.User.GetDataModel<WishingTreeModel>().visitInfoAddDic[WishingTreeModel.WishTreeType.Downtown] = 1;
            }
        }
    }

    private IEnumerator TakeScreenShot()
    {
        // ReadPixels must run after rendering finishes, or it would capture an incomplete frame.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        // A full-screen RGB24 texture without mipmaps. Apply uploads the pixels before the box
        // uses them.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        // The texture goes through a static on the box, which is then opened to show it.
        RoomCompeleteBox.screenShot = tex;
        PopupPanelManager.Current.ShowRoomCompeleteBox();
    }

    public static void MapConfigCheck()
    {
        // Logs each map object whose active-task lists name a task id missing from TaskConfig.
        // Empty ids are skipped.
        foreach (var mapObjectID in MapObjectConfig.Current.GetItemKeys())
        {
            var item = MapObjectConfig.Current.GetItem(mapObjectID);

            for (int i = 0; i < item.activeTasks.Count; ++i)
            {
                for (int l = 0; l < item.activeTasks[i].Count; ++l)
                {
                    if (item.activeTasks[i][l] != string.Empty && TaskConfig.Current.GetItem(item.activeTasks[i][l]) == null)
                    {
                        MTDebug.LogError("[Cheat]MapConfigCheck: MapObjectItem activeTask = null! MapObjectItem = " + item.ToString());
                    }
                }
            }
        }

        // Logs each close-up item whose objectId list holds no non-empty entry.
        foreach (var Id in CloseupConfig.Current.GetItemKeys())
        {
            var item = CloseupConfig.Current.GetItem(Id);
            int itemCount = 0;
            for (int i = 0; i < item.objectId.Count; ++i)
            {
                if (!string.IsNullOrEmpty(item.objectId[i]))
                {
                    ++itemCount;
                }
            }
            if (itemCount == 0)
            {
                MTDebug.LogError("[Cheat]MapConfigCheck: CloseupItem count == 0, item = " + item.ToString());
            }
        }
    }

    private void SetMoves()
    {
        string timeIndex = _inputField.text;
        int index;
        // Non-numeric input means 1 move. Zero or a negative number changes nothing and keeps the
        // panel open.
        if (!int.TryParse(timeIndex, out index))
        {
            index = 1;
        }
        if (index > 0)
        {
            LevelController.Current.level.moves = index;
            OnClose();
        }
    }

    private void UnlockLv()
    {
        string timeIndex = _inputField.text;
        int index = Convert.ToInt32(timeIndex);
        // Only a level beyond the next playable one resets level status. With a max of 10, "12"
        // resets to 12, while "11" or lower does nothing.
        int lv = GameManager.Instance.User.CurrMaxLevel + 1;
        if (index > lv)
        {
            GameManager.Instance.User.LevelStatus.Reset(index);
        }
    }

    private void SetTutorial()
    {
        string tutoId = _inputField.text;
        // The input is stored as the tutorial index as is. Non-numeric text makes Convert.ToInt32
        // throw.
        int id = Convert.ToInt32(tutoId);
        GameManager.Instance.User.TutorIndex = id;
    }

    private void SetGroupId()
    {
        string str = _inputField.text;
        int localGroupId = GameConfig.Instance.ReadLocalGroupId();
        int groupCount = GameConfig.CONF_VERSIONS.Length;
        int newGroupId = 0;
        // Non-numeric input becomes 0 through TryParse.
        int.TryParse(str, out newGroupId);
        string msg;
        if (newGroupId != localGroupId)
        {
            // Allowed values are -1 to the number of config versions minus one. With 4 versions,
            // that is -1 to 3, where -1 clears the local override.
            if (newGroupId < -1 || newGroupId >= groupCount)
            {
                msg = "Failed! The group ID range is [-1, " + (groupCount - 1) + "].";
            }
            else if (GameConfig.Instance.WriteLocalGroupId(newGroupId))
            {
                msg = "Successfully! The group ID(" + localGroupId + " --> " + newGroupId + "). Please restart the game.";
            }
            else
            {
                msg = "Failed! Can not save the new group ID.";
            }
        }
        else
        {
            msg = "The current group ID is already " + newGroupId + ". Please input a new value.";
        }
        // Every outcome ends in a quit alert: success, out of range, same id or failed write. Only
        // the message differs.
        GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_GroupIdChanged, msg);
    }

    private void SetGrindId()
    {
        string str = _inputField.text;
        int localGrindId = GameConfig.Instance.ReadLocalGrindId();
        int newGrindId = 0;
        int.TryParse(str, out newGrindId);
        string msg;
        // Same flow as SetGroupId, with a fixed range of -1 to 999 matching the remainder of 1000
        // used when grouping.
        if (newGrindId != localGrindId)
        {
            //这里的最大数为当前算法数值-1，因为要包含0
            if (newGrindId < -1 || newGrindId > 999)
            {
                msg = "Failed! The grind ID range is [-1,999].";
            }
            else if (GameConfig.Instance.WriteLocalGrindId(newGrindId))
            {
                msg = "Successfully! The grind ID(" + localGrindId + " --> " + newGrindId + "). Please restart the game.";
            }
            else
            {
                msg = "Failed! Can not save the new grind ID.";
            }
        }
        else
        {
            msg = "The current grind ID is already " + newGrindId + ". Please input a new value.";
        }
        // As with the group id, every result quits through an alert.
        GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_SetAbtestGrindId, msg);
    }

    private void LogAbTestInfos()
    {
        var str = new StringBuilder();
        // Builds the config versions as "v0.v1.v2" and then cuts the last dot.
        for (int i = 0; i < GameConfig.CONF_VERSIONS.Length; i++)
        {
            str.Append(GameConfig.CONF_VERSIONS[i]);
            str.Append(".");
        }
        var groupStr = str.ToString();
        groupStr = groupStr.Substring(0, groupStr.Length - 1);
        Debug.Log("ABTest-准备开始输出10万条ABTest的数据分组情况，目前的分组配置如下，分组内容为:" + groupStr + "  当前的权重分组为：" + string.Join("|", GameConfig.ABTEST_PROPORTION_CONF));
        Debug.Log("ABTest-开始准备计算输出分组情况");

        // One bucket per weight entry, keyed 0 to count minus 1. Each list is used only for its
        // Count.
        var groupDic = new Dictionary<int, List<int>>();
        for (int i = 0; i < GameConfig.ABTEST_PROPORTION_CONF.Length; i++)
        {
            var value = new List<int>();
            groupDic.Add(i, value);
        }

        for (int i = 0; i < 100000; i++)
        {
            // Random.Range with int bounds excludes the maximum. Taking the result modulo 1000
            // gives a remainder from 0 to 999, which is mapped to a group by its weight, 100,000
            // times.
            var code = UnityEngine.Random.Range(0, 999999999);
            int modNum = code % 1000;
            int group = GameConfig.Instance.GetIndexByProportion(modNum, true);
            groupDic[group].Add(0);
        }
        foreach (var item in groupDic)
        {
            Debug.Log("ABTest-当前分组为第：" + item.Key + " 分组 ，当前分组的玩家为:" + item.Value.Count);
        }
    }

    private void LogUserABTestGrindAndGroup()
    {
        var str = new StringBuilder();
        for (int i = 0; i < GameConfig.CONF_VERSIONS.Length; i++)
        {
            str.Append(GameConfig.CONF_VERSIONS[i]);
            str.Append(".");
        }
        var groupStr = str.ToString();
        groupStr = groupStr.Substring(0, groupStr.Length - 1);
        Debug.Log("ABTest-目前的分组配置如下，分组内容为:" + groupStr + "  当前的权重分组为：" + string.Join("|", GameConfig.ABTEST_PROPORTION_CONF));

        int modNum = 0;
        int group = 0;
        // With no stored grind id, the remainder comes from the tracker id. A stored id of 0 to
        // 999 is used as the remainder directly.
        if (GameConfig.Instance.ReadLocalGrindId() == -1)
        {
            string devId = Tracker.Instance.TrackId.id;
            // An empty tracker id logs and returns before any group is computed.
            if (string.IsNullOrEmpty(devId))
            {
                Debug.Log("ABTest-当前玩家的uuid为空，默认分为第1组");
                return;
            }
            else
            {
                // The first 16 characters returned by QuasaNor.Md5Sum are read as a base-16
                // unsigned 64-bit number and reduced modulo 1000. For example, a prefix worth 1234
                // gives 234.
                modNum = (int)(Convert.ToUInt64(QuasaNor.Md5Sum(devId).Substring(0, 16), 16) % 1000);
            }

        }
        else
        {
            modNum = GameConfig.Instance.ReadLocalGrindId();
        }
        // The same weight mapping as the bulk test, so this result is comparable with its bucket
        // counts.
        group = GameConfig.Instance.GetIndexByProportion(modNum, true);
        Debug.Log("ABTest-当前玩家的余数为：" + modNum + " 当前被分到的分组为：" + group);
    }

    private void clearBg()
    {
        // Walks the children from the last to the first. Destroy is deferred, so the child count
        // does not change during the loop.
        for (int i = bg.childCount - 1; i >= 0; i--)
        {
            Transform t = bg.GetChild(i);
            Destroy(t.gameObject);
        }
    }

    void PlayLevel()
    {
        string lvStr = _inputField.text;
        int lv = Convert.ToInt32(lvStr);
        // Levels below 1 become 1. Non-numeric text makes Convert.ToInt32 throw before any scene
        // change.
        if (lv < 1)
        {
            lv = 1;
        }
        GameManager.Instance.GotoLevelScene(lv);
        // The activity manager is told a level started, right after the scene change is requested,
        // with the current level status.
        QuabeRex.Singleton<ActivityManager>.Instance.OnLevelStart(GameManager.Instance.CurrLevelStatus);

    }

    void ConsoleId()
    {
        // Collects the device identifier, Unity's device id, IMEI, Android ID and advertising id,
        // one per line.
        string sbText = QuabeRex.NativeUtil.GetDeviceIdentifier() + "\n";
        sbText += "UnityId:" + SystemInfo.deviceUniqueIdentifier + "\n";
        sbText += "IMEI:" + QuabeRex.NativeUtil.GetIMEI() + "\n";
        sbText += "AndroidID:" + QuabeRex.NativeUtil.GetAndroidID() + "\n";
        sbText += "GoogleAdvertisingId:" + QuabeRex.NativeUtil.GetGoogleAdvertisingId() + "\n";

    }

    public void SetTaskFinishStatus(string _taskId)
    {
        // Empty input shows a hint alert explaining that a partial, case-insensitive task id is
        // accepted.
        if (string.IsNullOrEmpty(_taskId))
        {
            AlertInfo info = new AlertInfo();
            info.content = string.Format("\n请输入任务ID\n任务ID可以不完整\n并且不区分大小写噢\nO(∩_∩)O~\n");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
            return;
        }

        // Replace removes every " b" in the input, not only a trailing one. The original text is
        // still checked for the suffix further down.
        string taskId = _taskId.Replace(" b", string.Empty);
        var item = TaskConfig.Current.GetItem(taskId);
        if (item == null)
        {
            // With no exact match, the first unfinished task whose id contains the input, or is
            // contained in it, is chosen. The comparison ignores case.
            foreach (string key in TaskConfig.Current.items.Keys)
            {
                var t = GameManager.Instance.User.GetTaskInfo(key);
                if (t.Status == TaskStatus.Finish)
                {
                    continue;
                }
                if (key.ToLower().Contains(taskId.ToLower()) || taskId.ToLower().Contains(key.ToLower()))
                {
                    taskId = key;
                    break;
                }
            }
            // If the id is unchanged, no candidate was found and a "task does not exist" alert is
            // shown.
            if (taskId == _taskId)
            {
                string content = string.Format("<color=#BA1F1F>\"{0}\"</color>任务不存在", _taskId);
                AlertInfo info = new AlertInfo();
                info.content = content;
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
            }
            else
            {
                string content2 = string.Format("\n没找到<color=#BA1F1F>\"{0}\"</color>\n想找<color=#05701C>\"{1}\"</color>?\n是的话点OK,不是的话点叉叉", _taskId, taskId);
                AlertInfo info2 = new AlertInfo();
                info2.content = content2;
                // Confirming re-enters with the suggested id and then refreshes the map views and
                // the wishing tree, as the FINISH_TASK button does.
                info2.onEnsure = delegate ()
                {
                    SetTaskFinishStatus(taskId);
                    MapManager.Current.UpdateViews(false);
                    EventManager.ExecuteEvent("WishingTree_ReFrush_Event");
                };
                info2.onClose = info2.onCancel = delegate ()
                {
                    Debug.LogError(string.Format("\"{0}\" 任务不存在", _taskId));
                };
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info2, AlertType.CloseOK);
            }
            return;
        }
        // A trailing " b" finishes each task listed in the item's active tasks, but not the named
        // task itself.
        if (_taskId.EndsWith(" b"))
        {
            TaskItem id = TaskConfig.Current.GetItem(taskId);
            foreach (string activeTaskId in id.activeTaskArr)
            {
                SetTaskFinishStatus(activeTaskId);
            }
            return;
        }
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        TaskInfo taskInfo = user.GetTaskInfo(taskId);
        // An already finished task returns at once. This stops the recursion below and avoids
        // repeating work.
        if (taskInfo.Status == TaskStatus.Finish)
        {
            return;
        }
        // The status is set before recursing into the active tasks, so a cycle among them ends
        // when it reaches this task again.
        taskInfo.SetStatus(TaskStatus.Finish, true);
        for (int i = 0; i < item.activeTaskArr.Count; i++)
        {
            TaskInfo taskInfo2 = user.GetTaskInfo(item.activeTaskArr[i]);
            if (taskInfo2 != null)
            {
                SetTaskFinishStatus(taskInfo2.Id);
            }
        }
    }
    #endregion

    /// <summary>
    /// Flipped by CHANGE_CONTROL_CHARACTOR_MOVE.
    /// </summary>
    public static bool cheatMove;

    #region fields

    /// <summary>
    /// These four statics outlive the panel and stay at -1 until a valid server reply arrives. Any
    /// failed reply puts its pair back to -1.
    /// </summary>
    private static float realTimeBeginPoint = -1;	//获取到/s真实世界时间的起始时间点
    private static float userTimeBeginPoint = -1;	//获取到/s用户时间的起始时间点
    private static long realtimeSeconds = -1;	//获取到的真实世界时间/s
    private static long userTimeSeconds = -1;	//获取到的用户时间/s

    /// <summary>
    /// 使用你制定的服务器url
    /// </summary>
    public static string diyGameServerURL = string.Empty;

    /// <summary>
    /// 不保存用户数据
    /// </summary>
    public static bool saveUserData = true;

    /// <summary>
    /// 棋盘抽取规则
    /// </summary>
    public static string gameBoardPolicy = string.Empty;

    /// <summary>
    /// 棋盘抽取随机池
    /// </summary>
    public static string gameBoardRandomRes = string.Empty;

    /// <summary>
    /// Set from the input field by the COMBO button.
    /// </summary>
    public static string comboAnim = string.Empty;

    /// <summary>
    /// 随机行人的点
    /// </summary>
    public static string RandomNPCIdlePoint = string.Empty;

    /// <summary>
    /// -28800 seconds, eight hours back. GetTimeStringAmarican adds it for display and the set-time
    /// handler subtracts it, so typed times convert back to server seconds.
    /// </summary>
    const int TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS = -8 * 3600;

    public static bool dailyBonusAlwaysOpen;

    /// <summary>
    /// -1 until SetWishingTreeTapsCount stores a positive count.
    /// </summary>
    public static int wishingTapsCount = -1;

    public static int snowBallBallNum;

    public static int animalBallNum;

    /// <summary>
    /// Written by BOARDGAME_SET_ROOL_NUM, and set to 1 when BOARDGAME_ADD_ROOL gets non-numeric
    /// input.
    /// </summary>
    public static int gameBoardRoolNum;

    /// <summary>
    /// Flipped by CHANGE_USER_FAILED on each click.
    /// </summary>
    public static bool pullUserFailed;

    public static bool openLevelSoftGuide;
    #endregion
}
