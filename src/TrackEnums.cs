/*
 * Collects enums for engine state, game results, activities, social actions, config-file sections,
 * launch steps and UI choices. Several give one value two names, which makes those names
 * interchangeable: a switch can list only one, and ToString may return either. A few are bit masks
 * whose combined members hold several bits, so checking a value against them needs a bitwise AND
 * rather than equality.
 */
using System;

public enum EngineState
{
    /// <summary>
    /// Because Destroyed is -1, a zeroed field reads as Created, and Destroyed sorts below every
    /// other state.
    /// </summary>
    Destroyed = -1,
    Created = 0,
    Initialized = 1,
    RoundRunning = 2,
    RoundEnded = 3,
}

public enum GameResult
{
    Pass = 0,
    Fail = 1,
    Quit = 2,
    /// <summary>The same value as Pass, under the name that the map's feedback and the replay read.</summary>
    Win = Pass,
}


public enum AchievementEnumsFileEnum
{
	GooglePlay = 0,
}

public enum EnterTLDActivityHouseSource
{
	ActivityEntry = 0,
	MultiHouseUI = 1,
	LevelComplete = 2,
	HouseBrief = 3,
}

public enum FBLoginTrackAction
{
	ShowEntry = 0,
	ClickEntry = 1,
	/// <summary>
	/// BeginLogin has no explicit value, so it takes 2, one past ClickEntry.
	/// </summary>
	BeginLogin,
}

public enum FriendActionType
{
	None = 0,
	/// <summary>
	/// Send through ThanksGift count up from 1, so ThanksGift is 7; inserting a member shifts the
	/// value of every member after it.
	/// </summary>
	Send,
	Accept,
	Ask,
	FriendInvite,
	FriendRequest,
	GiftRequest,
	ThanksGift,
}

public enum FBLogoutSource
{
	SettingBox = 0,
}

public enum FacebookConnectAwardStatus
{
	None = 0,
	Check = 1,
	Succ = 2,
	Failed = 3,
}

public enum AlertType
{
	Close = 0,		///< 右上角关闭按钮
	OK = 1,			///< 中上方OK
	CloseOK = 2,	///< 两个按钮CloseOK
	YesAndNo = 3,	///< 两个按钮Yes And No
}

public enum FriendType
{
	Facebook = 2,
	MM = 4,
	/// <summary>
	/// All is 6, which is Facebook (2) OR MM (4), so All &amp; MM is non-zero.
	/// </summary>
	All = 6,
}

public enum FloatEmojiType
{
	Happy = 0,
	/// <summary>
	/// Angry through Fire count up from Happy's 0, so Fire is 4.
	/// </summary>
	Angry,
	Sleeping,
	Surprise,
	Fire,
}

public enum CharacterInfoEnumsFileEnum
{
	CharacterInfo = 0,
	FunFacts = 1,
}

public enum GiftListEnumsFileEnum
{
	GiftList = 0,
}

public enum CommonConfEnumsFileEnum
{
	CommonConf = 0,
}

public enum IAPConfEnumsFileEnum
{
	IAPConf = 0,
	GameShopIAPConf = 1,
	GoodNeighbourIAPConf = 2,
}

[Serializable]
public enum HopEnvStatus
{
	None = 0,
	Normal = 1,
	Task = 2,
	Editer = 3,
	Cutscene = 4,
	Visit = 5,
	CharacterInfo = 6,
	Social = 7,
    /// <summary>
    /// Marked Serializable and stored as its integer, so renumbering a member changes what saved
    /// values mean.
    /// </summary>
    BeachPartyMap = 8,
    HalloweenMap = 9,
    TimeLimitedDecorHousesList = 10,
    TimeLimitedDecorMap = 11,
    Preview = 12,
    TimeLimitedDecorUIMap = 13,
    TimeLimitedDecorUIMapDebugTestMap = 14,
}

public enum DailyBonusEnumsFileEnum
{
	DailyBonusFixed = 0,
	DailyBonusCycle = 1,
}

public enum DailyBonusTrackAction
{
	ShowBox = 0,
	/// <summary>
	/// ClaimReward and HideBox take 1 and 2 implicitly.
	/// </summary>
	ClaimReward,
	HideBox,
}

public enum ActivityPeriod
{
	Undefined = 0,
	/// <summary>
	/// Each period is its own bit, PreOpened 1 up to Closed 64, so periods can be OR-ed into the
	/// range masks below.
	/// </summary>
	PreOpened = 1 << 0,
	PreStarted = 1 << 1,
	Opened = 1 << 2,
	Started = 1 << 3,
	Completed = 1 << 4,
	TimeUp = 1 << 5,
	Closed = 1 << 6,
	// The names ActivityManager's period checks give time-up and closed.
	Completed_Closing = TimeUp,
	Completed_Closed = Closed,
	//用于配置组合状态判断
	Started2Completed = Started | Completed,
	/// <summary>
	/// Started2TimeUp is 8|16|32 = 56. A single period lies in a range when ANDing the two is
	/// non-zero: TimeUp (32) &amp; 56 = 32, but Closed (64) &amp; 56 = 0.
	/// </summary>
	Started2TimeUp = Started | Completed | TimeUp,
	PreStarted2TimeUp = PreStarted | Started2TimeUp,
	Started2Closed = Started | Completed | TimeUp | Closed,
	/// <summary>
	/// Started2Closed is 8+16+32+64 = 120, and PreStarted2Closed adds 2 for 122; Opened2Closed adds
	/// 4 to 120 for 124.
	/// </summary>
	PreStarted2Closed = PreStarted | Started2Closed,
	Opened2TimeUp = Opened | Started2TimeUp,
	Opened2Closed = Opened | Started2Closed,
}

public enum ActivityStatus
{
	/// <summary>
	/// The values are distinct bits, but there is no [Flags] attribute, so ToString on a
	/// combination such as 6 prints the number.
	/// </summary>
	Undefined = 0,
	DownloadingRes = 1,
	ReadyToStart = 2,
	Normal = 4,
	Cutscene = 8,
}

public enum FeedbackEnumsFileEnum
{
	FeedbackLimit = 0,
	CutsceneFinishFeedbackConfig = 1,
	LevelWinFeedbackConfig = 2,
	LevelFailedFeedbackConfig = 3,
	EnterMapFeedbackConfig = 4,
}

public enum HardLevelConfEnumsFileEnum
{
	HardLevelConf = 0,
	HardLevelCommonConf = 1,
}

public enum DailyBonusRewardItemState
{
	Unlock = 0,
	Active = 1,
	Lock = 2,
}

public enum CommonPropertyViewType
{ 
	/// <summary>
	/// Returned by ICommonPropertyView.GetPropertyViewType.
	/// </summary>
	Star = 0,
    TimeLimitedDecorActivityInspiration = 1,
}

public enum CollectionType
{
	None = 0,
	ToyUnicorn = 1, // 玩具独角兽
	ToyDuck = 2, // 玩具大黄鸭
	Mice = 3, // 老鼠系列
	Antique = 4, // 古董
	/// <summary>
	/// Bear jumps to 101, so the values are not contiguous and cannot index an array sized by the
	/// member count.
	/// </summary>
	Bear = 101, // 熊
	// the envelope levels hide their envelopes as toy unicorns under ice
	Envelope = ToyUnicorn,
}

public enum AddFriendSource
{
	RandomVisitAddButton = 0,
}

public enum CommonConfEnum
{
	/// <summary>
	/// Members run from 0 through 33 with no gaps; inserting one moves the value of every member
	/// after it.
	/// </summary>
	ConfVersions = 0,
	ConfVersionsProportion = 1,
	diamondPriceOfFullEnergy = 2,
	energyMax = 3,
	recoverInterval = 4,
	costEnergy = 5,
	initCash = 6,
	facebookConnectBoxDiamondAward = 7,
	facebookConnectBoxAutoInterval = 8,
	facebookConnectBoxAutoLevel = 9,
	mapAutoBoxesOrder = 10,
	cameraWaitTime = 11,
	dailyBonuesEnableLevel = 12,
	dailyBonusTimeFirstDayMinutes = 13,
	dailybonusTimeIntervalMinutes = 14,
	buildTimeCost = 15,
	buildTimeLength = 16,
	VisitingGeneratedRandomNameCount = 17,
	VisitingGeneratedRandomLockSkinMaxCount = 18,
	levelEndBonusGold = 19,
	Appstore = 20,
	GooglePlay = 21,
	AmazonMarket = 22,
	SamsungMarket = 23,
	FirstPromotionComeOutLevel = 24,
	FirstPromotionComeOutDay = 25,
	FirstPromotionComeOutCoins = 26,
	OtherPromotionComeOutLevel = 27,
	OtherPromotionComeOutDay = 28,
	OtherPromotionComeOutCoins = 29,
	VideoAdsNewPlayerGroups = 30,
	SRVersion_Appstore = 31,
	SRVersion_GooglePlay = 32,
	levelEndBonusAwards = 33,
}

public enum DailyWinActivityConfigEnumsFileEnum
{
	DailyWinStaticConf = 0,
	DailyWinRewardConf = 1,
}

public enum GuitarStreakActivityConfigEnumsFileEnum
{
	GuitarStreakStaticConf = 0,
}

public enum HalloweenActivityConfigEnumsFileEnum
{
	HalloweenActivityCommonConf = 0,
	HalloweenActivityLevels = 1,
	HalloweenActivityAwards = 2,
	HalloweenActivePoints = 3,
}

public enum EnergyBoxGotoType
{
	Diamond = 0,
	AskFriend = 1,
}

public enum IAPTag
{
	/// <summary>
	/// Returned by IGameIapItem.iapTag.
	/// </summary>
	None = 0,
	Hot = 1,
	BestValue = 2,
	TimeLimited = 3,
}

public enum GDPRConsentStatus
{
	Unknown = 0,
	Agree = 1,
}

public enum GDPRUserType
{
	Unknown = 0,
	ShowConsent = 1,
	DontShowConsent = 2,
}

public enum GameEventType
{
	None = 0,
	/// <summary>
	/// FestivalA shares 0 with None, so a zeroed value equals both and the two can't be told apart.
	/// </summary>
	FestivalA = 0,
}

public enum GameLaunchStep
{
	InitStreamAssets = 0,
	LoadAB = 1,
	LoadConfig = 2,
	InitGame = 3,
	InitSoundManager = 4,
	InitPathHolder = 5,
	InitUser = 6,
	InitTutorManager = 7,
	InitPurchaseSystem = 8,
	InitBanCheck = 9,
	InitUpdateABAssetsOrder = 10,
	InitTimeManager = 11,
	InitActivityManager = 12,
	InitSocial = 13,
	InitPromotionManager = 14,
}

public enum GetFunctionStatusType
{
	/// <summary>
	/// Members start at 1, and Length is 3, one past LevelDiffControl, not the count of real
	/// members, which is 2.
	/// </summary>
	RewardedAds = 1,
	LevelDiffControl = 2,
	Length = 3,
	/// <summary>The same bound as Length, under the name GameServerHelper reads.</summary>
	FunctionOverflowRecordMax = Length,
}

public enum DataModelPriority
{
	/// <summary>
	/// Returned by IDataModel.GetPriority; High has the smallest number.
	/// </summary>
	High = 0,
	Middle = 1,
	Low = 2,
}

public enum CameraTrackType
{
	None = 0,
	First = 1,
	Last = 2,
	TargetCompelete = 3,
}

[Flags]
public enum CutsceneStartType
{
	None = 0,
	Task = 1,
	Event = 2,
	Tutor = 4,
	Point = 8,
	Feedback = 16,
	MapNext = 256,
	OtherNoBlock = 65536,
	/// <summary>
	/// Block is Task|Event|Tutor = 7. With [Flags], ToString on 7 prints Block, and on 3 prints
	/// Task, Event.
	/// </summary>
	Block = Task | Event | Tutor,
}

internal enum FitterPattern
{
	Default = 0,
	Full = 1,
	Width = 2,
	Height = 3,
	Min = 4,
	Max = 5,
}

public enum IOrderActionType
{
	/// <summary>
	/// Start (-1) and End (24) bracket the actions numbered 0 to 23;
	/// IOrderAction.CurrOrderActionType returns one of these.
	/// </summary>
	Start = -1,
	CrossMapTask = 0,
	UserData = 1,
	ImportantMsg = 2,
	EditSkin = 3,
	Purchase = 4,
	FacebookConnectAward = 5,
	VersionUpdateMail = 6,
	DailyBonus = 7,
	TaskUpdatePanel = 8,
	UnlockProp = 9,
	DeepLinkAward = 10,
	UnlockUnlimitedProp = 11,
	EvaluationBox = 12,
	BonusLevel = 13,
	Activity = 14,
	ChristmasOverCutscene = 15,
	MonkeyBoxSaleAward = 16,
	Promotion = 17,
	BuildingCutscne = 18,
	ValentineBird = 19,
	ValentineDailyAward = 20,
	ValentineDailyColdDownAward = 21,
	SpringTreeController = 22,
	AutoShowPopupPanel = 23,
	End = 24,
}
