using UnityEngine;

/// <summary>
/// The members of AssetUtility that take the game's own view and prop types.
/// </summary>
public static partial class AssetUtility
{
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
}
