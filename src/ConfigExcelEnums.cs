/*
 * Declares enums and one struct that name configuration keys, level and map states, popup styles,
 * payment and reward sources and similar choices; there are no methods and no shared state. A
 * member without an explicit value takes the previous value plus one, starting at 0, so inserting
 * or reordering a member renumbers every later member of that enum. Several enums start at 1 or
 * -1, so their default value of 0 is either unnamed or not their "none" member, which matters
 * wherever a field is left unset.
 */
using System;

public enum KeyVideoAdsConfig_bEnum{
Value,
}
public enum KeyWishingTreeConfEnum{
MaxTaps,
TreeVersion,
TapsPerRibbon,
}
public enum KeylangConfEnum{
en,
fr,
es,
ja,
ko,
pt,
ru,
de,
it,
zh,
ar,
tr,
cn,
}
public enum KeylevelSoftGuideConfEnum{
ObstacleType,
guideContents,
}
public enum KeylocalMailsEnum{
Content,
Attachment,
Photo,
maxNum,
maxNumInBox,
}
/// <summary>
/// The three tuto key enums declare the same 33 members in the same order, from ObstacleType = 0 to
/// useProp = 32, so an integer cast from one to another lands on the member of the same name;
/// adding a member to only one of them breaks that match.
/// </summary>
public enum KeytutoConf1Enum{
ObstacleType,
id,
actLv,
actScene,
tutoIndex,
nextIndex,
actNext,
delayActive,
isBlock,
trigger,
tiggermove,
resetIndex,
isMask,
touchDelay,
tutoType,
delayShow,
hightCells,
ctrlCells,
gameObjNames,
introPos,
introOffest,
showContinue,
continuePos,
arrowDir,
showCenterBox,
title,
desc,
img,
npc,
npcPos,
showContinuebtn,
isShowOnce,
useProp,
}
public enum KeytutoConf2Enum{
ObstacleType,
id,
actLv,
actScene,
tutoIndex,
nextIndex,
actNext,
delayActive,
isBlock,
trigger,
tiggermove,
resetIndex,
isMask,
touchDelay,
tutoType,
delayShow,
hightCells,
ctrlCells,
gameObjNames,
introPos,
introOffest,
showContinue,
continuePos,
arrowDir,
showCenterBox,
title,
desc,
img,
npc,
npcPos,
showContinuebtn,
isShowOnce,
useProp,
}
public enum KeytutoConfEnum{
ObstacleType,
id,
actLv,
actScene,
tutoIndex,
nextIndex,
actNext,
delayActive,
isBlock,
trigger,
tiggermove,
resetIndex,
isMask,
touchDelay,
tutoType,
delayShow,
hightCells,
ctrlCells,
gameObjNames,
introPos,
introOffest,
showContinue,
continuePos,
arrowDir,
showCenterBox,
title,
desc,
img,
npc,
npcPos,
showContinuebtn,
isShowOnce,
useProp,
}
public enum KeytutoinswitchscenconfEnum{
actLv,
img,
title,
}
/// <summary>
/// None is 0 and so the default, while the patterns count on to Lights = 7.
/// </summary>
public enum LELevelPattern{
None,
Paint, //涂鸦
Book, //书籍
Book_Antique, //古董书
Book_Mice, //老鼠书
Book_ToyUnicorn, //独角书
Teddy, //泰迪
Lights, //灯
}
public enum LangConfEnumsFileEnum{
langConf,
}
public enum LauncherLoaderStep{
    Launch,
    LoadLaunchScene,
}
public enum LauncherLoadingStep{
    DownloadResouce,
    GameManagerLaunch,
    LoadMapScene,
    PlayAnimation,
    LauncherLoader,
}
public enum LevelEndBonusEnumsFileEnum{
LevelEndBonus,
BirdsWeights,
}
/// <summary>
/// None = 0 is the default, so a LevelFailReason that is never set reads as no reason rather than
/// as running out of moves.
/// </summary>
public enum LevelFailReason{
        None,       //无原因
        OutOfMoves, //步数用完
        ClockTimeUp,//时间用完
}
public enum LevelGroupType{
    Main = 0,
    Bonus = 1,
    BeachActivity = 2,//关卡难度活动
    HalloweenActivity = 3,
    Other = 4,
}
public enum LevelHardControlFileEnum{
ContinueWinStopTypeConfig,
ContinueWinStopActivitiyConfig,
ContinueWinStopUnpairedConfig,
ContinueFailStopTypeConfig,
ContinueFailStopMethodConfig,
ContinueFailStopDropBombConfig,
ContinueFailStopPairedConfig,
}
public enum LevelHardType{
        Normal,     //普通关卡
        Hard,       //难关
        SuperHard,  //超难关
}
/// <summary>
/// LevelLogResult.Failed is 0 and Succ is 1, while LevelResult.Failed is 2 and Win is 1, so
/// converting between the two needs a name-by-name mapping, not a cast.
/// </summary>
public enum LevelLogResult{
    Failed,
    Succ,
    QuitLevel,
    QuitApp,
    QuitLevelWithoutSwap,
}
public enum LevelPlayStep
{
    None = 0,
    Start = 1,
    Playing = 2,
    JammingTime = 3,
    Ended = 4
}
/// <summary>
/// Values start at 1, so default(LevelProgressIconType), which is 0, names no icon; Compote2
/// through Vase2 continue at 7 to 10.
/// </summary>
public enum LevelProgressIconType
    {
        Bear = 1,
        Compote = 2,
        Cup = 3,
        MusicBox = 4,
        Sofa = 5,
        Vase = 6,
        Compote2 = 7,
        Cup2 = 8,
        Sofa2 = 9,
        Vase2 = 10
    }
public enum LevelResult
{
    None,
    Win,
    Failed,
    Quit,
}
public enum LevelSetConfEnum{
PassLevelReward,
BombReward,
hintInterval,
OpenTutor,
maxOpenedLevel,
IsColorBombTirggerByBomb,
ContinueWinStopUnlockLevel,
ContinueFailedStopUnlockLevel,
JammingBombOrder,
SkipRandomReward,
SkipOpenLevel,
BoardInterval,
BackgroundNumber1,
}
public enum LevelSetConfEnumsFileEnum{
LevelSetConf,
}
public enum LevelSkinType {
    Normal,
    Halloween, //万圣节主题关卡
    Beach,  //海滩主题关卡
}
public enum LevelSupplyEnumsFileEnum{
LevelSupply,
}
public enum LevelVedeoTutorialEnumsFileEnum{
LevelVideoTutorial,
}
public enum LocalMailsEnumsFileEnum{
localMails,
}
public enum LoopListExampleType {
    HorizonList,
    HorizonGrid,
    VerticalList,
    VerticalGrid,
}
public enum LuckyStreakActivityConfigEnumsFileEnum{
LuckyStreakStaticConf,
LuckyStreakRewardsConf,
}
public enum MapAnimalGenerateSource{
    Default,
    BonusLevel,
}
public enum MapAreaConfEnumsFileEnum{
AreaConfig,
}
public enum MapCharactorConfEnumsFileEnum{
CharactorMoveAnimConfig,
AnimSoundConfig,
CharactorConfig,
CharactorModelPathConfig,
}
public enum MapCloseupConfEnumsFileEnum{
Closeup,
}
public enum MapConfigConfEnumsFileEnum{
MapConfig,
}
public enum MapObjectConfEnumsFileEnum{
ObjectConfig,
SkinConfig,
SkinInfoConfig,
SkinGroupConfig,
}
public enum MapObjectNameConfEnumsFileEnum{
ObjectNameConfig,
}
public enum MapPointConfEnumsFileEnum{
MapPointConfig,
TalkConfig,
ClickFeedbackConfig,
}
public enum MapTaskConfEnumsFileEnum{
TaskConfig,
EventConfig,
}
//配置人物数据表中的类型枚举
public enum MapType
{
    /// <summary>
    /// default(MapType) is House (0), not InValid (-1). Values are explicit and out of declaration
    /// order, with Downtown = 4 listed before BeachParty = 2, so declaration order does not match
    /// numeric order; house1 to house8 fill 5 to 12.
    /// </summary>
    InValid = -1,
    House = 0,//私家庄园
    Island = 1,//岛地图
    Downtown = 4,//市中心
    BeachParty = 2,//海滩主题地图
    Halloween = 3,//万圣节主题地图
    house1 = 5,
    house2 = 6,
    house3 = 7,
    house4 = 8,
    house5 = 9,
    house6 = 10,
    house7 = 11,
    house8 = 12,
}
public enum MatchType
{   
    /// <summary>
    /// The values 1, 2 and 4 are single bits, but the enum has no Flags attribute and no member for
    /// 3, so Horizontal | Vertical gives 3, which ToString prints as "3" rather than as a name.
    /// </summary>
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    Foursquare = 4,    
}
public enum MixedCustomerType{
     None ,
     Monkey ,
     Cat ,
     Rabbit,
     Dog ,
     Fairy,
     Parrot ,
     Deer,
     Bear ,
     GrandMa ,
     Sheep ,
     Schnauzer ,
     Lady ,
}
public enum ModelPropKey {
    UserMusic,
    UserSound,
    UserCash,
    UserEnergy,
    UserStar,
    UserLevel,
    UserProps,
    UserStartProps,
    UserLevelInfo,
    UserTask,
    UserUnlimitedEnergy,
    LevelMoves,
    LevelStars,
    LevelScore,
    LevelTargets,
    LevelTargetsInstantly,
    FacebookLoginLogout,      //FB登录登出
    UserFriends,              //获取用户Facebook好友回调
    FriendMaxLevel,           //获取用户Facebook最高等级回调
    FriendsAction,            //获取用户Facebook交互回调
    FriendsLevelInfo,         //获取用户Facebook关卡信息回调
    Picture,
    SuccessfulSwitch,
    LevelTargetSatisfied,
    OnExitElement,
    CurrentMap,
}
public enum MonkeyBoxSaleConfigEnumsFileEnum{
MonkeyBoxSaleCommon,
MonkeyBoxSaleWeight,
MonkeyBoxSaleFurniture,
}
public enum MouseState{
   Empty,       //没有接触
   MouseMoving, //接触状态下的移动
}
public enum MusicNoteType{
    None = 0,
    SixteenthNote = 1,      //半音符
    EighthNote = 2,         //八分音符
    GClef = 3,              //高音谱号
}
//网络类型
public enum NetworkStatusConnectType
{
    /// <summary>
    /// Values skip from 2 to 9 and none of them is 0, so an unset NetworkStatusConnectType is 0 and
    /// matches no member, not even Unknow.
    /// </summary>
    Wifi = 1,         // 物理机Wifi
    CarrierData = 2,  // 移动网络
    Unknow = 9,       // 未知
}
public enum NewNeighbourSaleActivityConfigEnumsFileEnum{
NewNeighbourSaleConf,
}
//障碍类型
public enum ObstacleType
{
    None = 0,
    Pretzel = 1,    //椒盐脆饼
    Bubble = 2,     //气泡
    Chain = 3,      //锁链
    Container = 4,  //精华石
    IceBlock = 5,   //冰(海滩活动)
}
public enum OccurrenceType{
  Possible,
  Inevitable,
  Impossible
}
public enum OpenPresentActivityConfigEnumsFileEnum{
OpenPresentActivityOneAward,
OpenPresentActivityTwoAward,
}
//操作类型
public enum OperationType
{
        /// <summary>
        /// Numbering starts at 1, which leaves the default value 0 unnamed.
        /// </summary>
        Exchange = 1, //交换
        UseProp = 2, //使用道具
        Shuffle = 3, //置乱
}
public enum PaySourceVia{
/// <summary>
/// None is 0 and the default; the other sources count on to SummerSaleActivityMainUI = 26, so
/// inserting a source mid-list shifts every later value.
/// </summary>
None,//无
AddFiveStep,//游戏内添加五步   -----add
BuyPropItem,//购买道具
EnergyBox,//宝箱
UserBar,//用户头像     -----add
SpeedUp,//加速
BuySkin,//购买皮肤
GiftBox,//礼包--fairyGift
BranchLevelEvent,//是个像红绿灯的关卡的活动通过关卡        -----add
HalloweenActivityBuyEnergyBox,//万圣节活动 购买大礼包
ThanksGivingSaleBox, //感恩节大促销
NewYearGiftBox,     //新年礼包
ChristmasSaleBox, //圣诞钜惠礼包
WinterSaleBox, //冬季大限免礼包
ValentineSaleBox, //情人节限免大促销礼包
CombinationTeaSaleBox,  //下午茶组合礼包
CombinationSofaSaleBox,  //小木屋组合礼包
CombinationClockSaleBox,  //古董钟组合礼包
CombinationPackageSaleBox,  //三合一组合礼包
SaveMoneyBox, //存钱罐礼包
SpringSaleBox, //春季大促销礼包
EasterSaleBox, //复活节礼包
NewNeighbourActivityMainUI, //新邻居购买大礼包
MonkeySaleBox,//猴子折扣
MotherSaleBox,//母亲节大促销
FathersDaySaleActivityMainUI,//父亲节大促销
SummerSaleActivityMainUI,//夏季大促销
}
public enum PianoFrameState{
    /// <summary>
    /// Because None is -1, the members after it count on from there, which makes Still 0 and
    /// therefore the default, not None; PianoNoteState and PianoStaveState follow the same pattern,
    /// with Still_Dark and Still at 0.
    /// </summary>
    None = -1,
    Still, //静止状态
    Click, //点击状态
    Affected, //被影响状态
    Strike_1_7,//1-7号黑键点击动画
    Strike_8,//高音C敲击动画
    Shake, //抖动状态
    Elim, //消除状态
    Die, //死亡状态
}
public enum PianoNoteState{
    None = -1,
    Still_Dark,  //静止节点(暗灰色)
    Still_Bright,//静止节点(亮白色)
    Strike,//敲击
    Elim, //消除
}
public enum PianoStaveState{
    None = -1,
    Still, //静止
    Click, //点击
    Strike_1_7,//1-7号白键点击动画
    Strike_8,//高音C敲击动画
    Shake, //抖动
    Elim, //消除
}
public enum PlantsConfigConfEnumsFileEnum{
PlantConfig,
PlantSkinConfig,
}
[Serializable] 
public enum PlatformType : int{
        None,
        Facebook
}
public enum PoolObjectResource{
    Resource,//resource资源加载
    AssetsBundle//AssetBundle资源加载
}
public enum PoolPlace : int
{
	/// <summary>
	/// Global = 4095 has its twelve lowest bits set, so in a bitwise test 4095 &amp; 1 gives 1 and
	/// 4095 &amp; 2 gives 2; Global therefore overlaps both Map and Level, while None = 0 overlaps
	/// nothing.
	/// </summary>
	None = 0, 	//不需要泛滥的池
	Global = 4095,	//通用池，会遍历所有列表并清除
	Map = 1,	//地图场景相关池
	Level = 2,	//关卡场景相关池
}
public enum PopupEffectType{
  /// <summary>
  /// Counting on from NONE = 0 gives SLIDE_UP 1 through DIY 7. PopupPanelWayType puts SLIDE_UP at 2
  /// and SLIDE_RIGHT at 5, and only JELLY is 6 in both, so casting between the two enums by value
  /// mismatches the names.
  /// </summary>
  NONE = 0,
  SLIDE_UP,
  SLIDE_DOWN,
  SLIDE_LEFT,
  SLIDE_RIGHT,
	FADE,
  JELLY,
  DIY,
}
public enum PopupPanelCloseType
{
  Close,
  OK,
  Goto,
  DirectlyClose,
  ClickCancelBtn
}
public enum PopupPanelWayType{
	/// <summary>
	/// Recover takes 1 from Normal; the explicit 2 on SLIDE_UP keeps the slide members at 2 to 5
	/// even if Recover is removed.
	/// </summary>
	Normal = 0,
	Recover,
	SLIDE_UP = 2,
	SLIDE_DOWN,
	SLIDE_LEFT,
	SLIDE_RIGHT,
	JELLY,
}
[Serializable] 
public enum ProgressType{
	Speed,//连续刷新
    Step,//间断跳转
}
public enum PromotionCheckPoint{
MapScene,
DiamondShop,
}
public enum PromotionConfigEnumsFileEnum{
PromotionCommon,
}
public enum PropConfEnumsFileEnum{
PropConf,
}
public enum PropsType{
    None,
    Spoon,              //挖宝勺
    Cross,              //直线消除
    ColorBomb,          //彩球炸弹
    Add5Moves,          //额外5步
    Broom,              //扫把
    Glove,              //魔法手
    /// <summary>
    /// Count is 7, one past Glove = 6, so it equals the number of members declared before it, None
    /// included; a prop added between Glove and Count raises it.
    /// </summary>
    Count,
}
public enum RequireType{
LevelRequirePreview,
LevelTopBar,
LevelFailed,
LevelAddFive,
LevelStartPreview,
}
public enum ResourceType
{
    Text,           //文本
    Json,           //Json
    Bin,            //Proto二进制
    Texture,        //贴图
    Prefab,         //构造体
}
public enum RewardBoxSourceType{
    None,                  //无
	DailyBonus,	//每日奖励	
	Gift, //礼物盒
	BonusGift,//探索活动礼包
	BalloonActivity,  //气球活动奖励
	BeachActivity,	  //海滩活动奖励
	DeepLink,         //DeepLink
	ToyCarActivity,	  //玩具车活动礼包
	BakingActivity,   //烤松饼活动礼包
	HalloweenActivity, //万圣节活动礼包
	SnowBallActivity,  //雪球活动礼包
    BoardGameActivity, //飞镖棋盘活动礼物
    ChristmasLoginActivity, //圣诞登陆活动礼物
    ChristmasSale,  //圣诞钜惠礼包
    ValentineSale,        //情人节限免大促银枪壳
    AnimalBallActivity,   //可爱动物打怪活动	
    /// <summary>
    /// EasterSale follows AnimalBallActivity (15), so each source has a value of its own.
    /// </summary>
    EasterSale,      //复活节PopUpgeGift
    JuicerEvent,      //草莓榨汁机活动奖励
    MonkeyBoxSale,        //猴子的表情礼包
    DailyWinActivity, //每日竞赛活动
    MailAttachment, //邮件附件
    /// <summary>
    /// OpenPresent ends the list at 21. Each source's number depends on how many members come
    /// before it, so a new source goes after this one to keep existing values unchanged.
    /// </summary>
    OpenPresent,
}
/// <summary>
/// Every field defaults to zero, so a new RoundData has roundId 0, subId 0, roundTime 0 and
/// roundType State until set. Because it is a struct, it is copied whenever it is assigned or
/// passed by value.
/// </summary>
public struct RoundData
{
    public int roundId;
    public RoundType roundType;
    public long roundTime;
    public int subId;
}
/// <summary>
/// State is 0, so it is the default roundType of RoundData.
/// </summary>
public enum RoundType {
    State,
    Operation,
}
public enum SaveMoneyActivityConfigEnumsFileEnum{
SaveMoneyStaticConf,
}
public enum SnowBallActivityConfigEnumsFileEnum{
SnowBallStaticConf,
SnowBallLevelConf,
SnowBallUserCategoryConf,
SnowBallNpcDataConf,
SnowBallScoreConf,
SnowBallRankAwardConf,
}
public enum SpringSaleActivityConfigEnumsFileEnum{
SpringTreeConf,
SpringSaleCutsceneConf,
SpringTreeCutsceneConf,
SpringWaterCutscene,
SpringTreeMaskObjConf,
}
/// <summary>
/// Members count from 0 in declaration order, WaitForPlayPlantCutscene 0 to Expired 6, so any
/// ordered comparison of statuses follows this list.
/// </summary>
public enum SpringTreeStatus {
    WaitForPlayPlantCutscene,
    Seed,
    Germinant,
    HasBranch,
    Luxuriant,
    GotAward,
    Expired,
}
public enum SpringTreeType {
    Undefined,
    Apple,
    Cherry,
    Cacao,
}
