/// <summary>
/// Groups configuration names into static classes that each expose one public static readonly
/// string array called fileNames, holding bare names with no folder or extension. The classes share
/// no state, and each array is built once, when its class is first used. Only the array reference
/// is readonly: any caller can still overwrite elements, and every other user of that class would
/// see the change.
/// </summary>
public static class LangConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"langConf",
};
}

public static class MapAreaConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"AreaConfig",
};
}

public static class MapCharactorConfEnums
{
    /// <summary>
    /// The comma after the last name is allowed in a C# array initializer and adds no empty
    /// element, so this array has four entries, not five.
    /// </summary>
    public static readonly string[] fileNames = new string[]
    {
"CharactorMoveAnimConfig","AnimSoundConfig","CharactorConfig","CharactorModelPathConfig",
};
}

public static class MapCloseupConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"Closeup",
};
}

public static class MapConfigConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"MapConfig",
};
}

public static class MapObjectConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"ObjectConfig","SkinConfig","SkinInfoConfig","SkinGroupConfig",
};
}

public static class MapObjectNameConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"ObjectNameConfig",
};
}

public static class MapPointConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"MapPointConfig","TalkConfig","ClickFeedbackConfig",
};
}

public static class MapTaskConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"TaskConfig","EventConfig",
};
}

public static class MonkeyBoxSaleConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"MonkeyBoxSaleCommon","MonkeyBoxSaleWeight","MonkeyBoxSaleFurniture",
};
}

public static class NewNeighbourSaleActivityConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"NewNeighbourSaleConf",
};
}

public static class OpenPresentActivityConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"OpenPresentActivityOneAward","OpenPresentActivityTwoAward",
};
}

public static class PlantsConfigConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"PlantConfig","PlantSkinConfig",
};
}

public static class PromotionConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"PromotionCommon",
};
}

public static class PropConfEnums
{
    /// <summary>
    /// The same "PropConf" string also appears at index 4 of ConfEnums.fileNames, but the two
    /// arrays are separate and changing one does not change the other.
    /// </summary>
    public static readonly string[] fileNames = new string[]
    {
"PropConf",
};
}

public static class SaveMoneyActivityConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"SaveMoneyStaticConf",
};
}

public static class SnowBallActivityConfigEnums
{
    /// <summary>
    /// Six names, the most of any array here; an entry's position is its index, from 0 for
    /// "SnowBallStaticConf" to 5 for "SnowBallRankAwardConf".
    /// </summary>
    public static readonly string[] fileNames = new string[]
    {
"SnowBallStaticConf","SnowBallLevelConf","SnowBallUserCategoryConf","SnowBallNpcDataConf","SnowBallScoreConf","SnowBallRankAwardConf",
};
}

public static class SpringSaleActivityConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"SpringTreeConf","SpringSaleCutsceneConf","SpringTreeCutsceneConf","SpringWaterCutscene","SpringTreeMaskObjConf",
};
}

public static class SwearWordsConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"SwearWords",
};
}

public static class TimeLimitedDecorActivityConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"TLDActivityHouseConf","TLDActivityObjConf","TLDActivityCutsceneConf","TLDActivityCommonConf","TLDActivityFeedBack",
};
}

public static class ToyCarActivityConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"ToyCarActivityCommonConf","ToyCarStaticConf","ToyCarActivityPlayerGroup","ToyCarActivityNPCGroup","ToyCarActivityPersonalAwards","ToyCarActivityTeamAwards",
};
}

public static class TutorConfEnums
{
    public static readonly string[] fileNames = new string[]
    {
"tutoConf","tutoinswitchscenconf",
};
}

public static class ValentineSaleActivityConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
"ValentineSaleStaticConf","ValentineBirdRewardsConf",
};
}

public static class VideoAdsEnums
{
    /// <summary>
    /// Three entries: the plain name first, then the two variants with the _a and _b suffixes.
    /// </summary>
    public static readonly string[] fileNames = new string[]
    {
"VideoAdsConfig","VideoAdsConfig_a","VideoAdsConfig_b",
};
}

public static class levelSoftGuideEnums
{
    public static readonly string[] fileNames = new string[]
    {
"levelSoftGuideConf",
};
}

public static class ConfEnums {
	/// <summary>
	/// Each entry carries its index in a trailing comment, so order matters. Inserting a name
	/// before "ElimConf" would move "AddMoves" from 17 to 18 and make every later comment wrong.
	/// Appending at the end keeps the existing positions.
	/// </summary>
	public static readonly string[] fileNames = {
		"CommonConf", //0
		"ElimConf", //1
		"BombWeight", //2
		"BombGen", //3
		"PropConf", //4
		"StartPropConf", //5
        "LvPropConf", //6
        "Mechanism", //7
		"TurnConf", //8
		"PropPay", //9
		"DiamondPay", //10
		"DiscountConf", //11
		"IAP", //12
		"DailyBonus", //13
		"LevelReward", //14
		"GiftList", //15
		"LevelSupply", //16
		"AddMoves",//17
	};
}
