/// <summary>
/// Holds string constants for the time-limited decor activity. The first group holds keys prefixed
/// with "TLDActivity.", such as the bought-house-object event documented below. The second group
/// holds asset bundle names and asset paths for prefabs, images and cutscenes. Paths containing {0}
/// are format templates that take a name.
/// </summary>
public class TimeLimitedDecorActivityEventName
{
    /// <summary>
    /// 通过 house id 发放觉醒灵感房间物品
    /// <param name="string">HouseId</param>
    /// <param name="int">count</param>
    /// </summary>
    public const string BOUGHT_HOUSE_OBJ = "TLDActivity.BoughtHouseObj";

    /// <summary>
    /// Every key here shares the "TLDActivity." prefix followed by a distinct suffix.
    /// </summary>
    public const string ACTIVITY_CLOSED = "TLDActivity.Closed";
    public const string INSPIRATION_PROP_KEY = "TLDActivity.Inspiration";
    public const string GOT_HOUSE_KEY = "TLDActivity.GotHouseKey";
}

/// <summary>
/// Assets sit under two folders, common and moodtexture, whose names match the two bundle names
/// below.
/// </summary>
public class TimeLimitedDecorActivityResource
{
    public const string COMMON_AB_NAME = "timelimiteddecoractivitycommon.ab";
    public const string MOOD_TEXTURE_AB_NAME = "timelimiteddecoractivitymoodtexture.ab";
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedEntry.prefab";

    public const string DECO_ASSET_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedLvDecoIcon.png";

    public const string OPEN_MAIL_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedStartLetter.prefab";
    public const string HOUSE_BRIEF_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedRoomIntro.prefab";
    public const string ACTIVITY_RULE_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedRuleDescription.prefab";
    public const string MAP_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedUINormal.prefab";

    public const string ADD_INSPIRATION_PROMPT_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedAddInspiration.prefab";
    public const string ACTIVITY_END_PROMPT_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedEndPromptPanel.prefab";

    public const string INSPIRATION_PROP_VIEW_PREFAB = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedInspirationInfo.prefab";

    /// <summary>
    /// Filled with string.Format: for a name X it yields the path ending in moodtexture/X.png.
    /// </summary>
    public const string HOUSE_MOOD_IMAGE_PATH_FORMATTER = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/moodtexture/{0}.png";
    /// <summary>
    /// Sits in the moodtexture folder beside the images built by the formatter above.
    /// </summary>
    public const string COMMINGSOON_IMAGE_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/moodtexture/TimeLimited_Commingsoon.png";
    /// <summary>
    /// Unlike the mood images, key images take their name inside the common folder.
    /// </summary>
    public const string HOUSE_KEY_IMAGE_PATH_FORMATTER = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/{0}.png";
    /// <summary>
    /// Cutscene prefabs come from a Cutscenes subfolder of common, named by the {0} argument.
    /// </summary>
    public const string CUTSCENE_PATH_FORMATOR = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/Cutscenes/{0}.prefab";

}
