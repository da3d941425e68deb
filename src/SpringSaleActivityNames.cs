/*
 * Collects string constants for the spring sale activity: event identifiers, plus asset bundle
 * names and prefab and sound asset paths.
 */
using UnityEngine;

/// <summary>
/// Each constant is a dotted event name sharing the SpringTree prefix.
/// </summary>
public class SpringSaleActivityEventName
{
    public const string SPRING_TREE_CLOSE = "SpringTree.Close";
    public const string SPRING_TREE_TREE_TIMEOUT = "SpringTree.TreeTimeOut";

    public const string SPRING_TREE_STATE_CHANGED = "SpringTree.StateChanged";

    public const string SPRING_TREE_REMOVE_TREE = "SpringTree.RemoveTree";

    public const string SPRING_TREE_ADD_NEW_TREE = "SpringTree.AddNewTree";
}

/// <summary>
/// The bundle list is held in a static readonly field because C# does not allow array constants.
/// </summary>
public class SpringSaleActivityResource
{
    /// <summary>
    /// Bundle names that the spring sale controller returns from GetDownloadResNames as its
    /// download list.
    /// </summary>
    public static readonly string[] AB_NAMES =
    {
        "springsaleactivity.ab",
        "c8.ab",
        "c8_model.ab"
    };

    /// <summary>
    /// Full asset paths under the activity's spring sale folder, one for each prefab or sound.
    /// </summary>
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/SpringSale/SpringSaleEntry.prefab";
    public const string TREE_ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/SpringSale/SpringSaleTreeEntry.prefab";
    public const string PREOPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_Preopen.prefab";

    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_Purchase.prefab";
    public const string ADD_WATER_PROMPT_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_AddDropBox.prefab";
    public const string TREE_INFO_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_ExplainPopup.prefab";
    public const string LEVEL_WIN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_Congratulation.prefab";
    public const string LEVEL_WIN_SOUND_EFF_PATH = "Assets/Art/AbResources/Activity/SpringSale/Sounds/Watering_Can_Drip.wav";
    public const string CHOSE_WATER_NUM_UI_PATH = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_ChangeDropBox.prefab";
    public const string ADD_POINTS_SOUND_PATH = "Assets/Art/AbResources/Activity/SpringSale/Sounds/Spring_Sale_Add_Points.wav";
}
