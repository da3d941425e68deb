using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The members of AssetUtility that take the game's own view and prop types.
/// </summary>
public static partial class AssetUtility
{
    public const string REWARD_ITEM_PREFAB = "UI/RewardItem";
    public const string SYSTEM_AWARD_ITEM_VIEW_PREFAB = "UI/SystemAwardItemView";

    public static ComboAnim CreateComboAnim()
    {
        return InstantiateComponent<ComboAnim>("Level/Grid/ComboAnim");
    }

    public static Sprite CreateGamePropImage(PropsType type)
    {
        return LoadSprite("Icons/Props/" + type);
    }

    public static Sprite CreateStartPropImage(StartPropType type)
    {
        return LoadSprite("Icons/StartProps/" + type);
    }

    /// <summary>The icon of a system item (coins, props, skins …), by its system id.</summary>
    public static Sprite CreateSystemItem(SysteItemType type, object subType)
    {
        return LoadSprite("Icons/SystemItem/" + UserModel.GetSystemId(type, subType));
    }

    /// <summary>The award view of a path, or the plain one (SYSTEM_AWARD_ITEM_VIEW_PREFAB) when the caller names none.</summary>
    public static SystemAwardItemView CreateSystemAwardItemView(string path)
    {
        return InstantiateComponent<SystemAwardItemView>(string.IsNullOrEmpty(path) ? SYSTEM_AWARD_ITEM_VIEW_PREFAB : path);
    }

    /// <summary>A reward under parent: the reward item prefab with the item's icon and amount.</summary>
    public static GameObject CreateRewardItem(SystemAwardItem item, Transform parent)
    {
        GameObject go = InstantiatePrefab(REWARD_ITEM_PREFAB, false);
        if (go == null)
        {
            return null;
        }
        go.transform.SetParent(parent, false);
        Image icon = go.GetComponentInChildren<Image>();
        if (icon != null)
        {
            icon.sprite = CreateSystemItem(item.type, item.subType);
        }
        Text num = go.GetComponentInChildren<Text>();
        if (num != null)
        {
            num.text = item.numToString();
        }
        return go;
    }
}
