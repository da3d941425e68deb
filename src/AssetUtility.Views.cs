using Spine.Unity;
using UnityEngine;
using CinemaDirector;

/// <summary>
/// The members of AssetUtility that make the game's own views and the library objects (spines,
/// cutscenes) from their prefabs.
/// </summary>
public static partial class AssetUtility
{
    public static CurveTemplate CreateCurveTemplate(string name)
    {
        return InstantiateComponent<CurveTemplate>("CurveTemplate/" + name);
    }

    public static ComboAnim CreateComboAnim()
    {
        return InstantiateComponent<ComboAnim>("Level/Grid/ComboAnim");
    }

    /// <summary>The spine of a prop used on the board, e.g. item3 playing strike.</summary>
    public static GameObject CreateUsePropAnim(string propName, string animName)
    {
        GameObject go = InstantiatePrefab("Level/Props/" + propName);
        if (go != null)
        {
            SpineUtil.PlayAnim(go.GetComponent<SkeletonAnimation>(), animName, false);
        }
        return go;
    }

    public static Cutscene GetCutscene(string name)
    {
        return InstantiateComponent<Cutscene>("Cutscene/" + name);
    }

    public static SkeletonGraphic CreateCharacterSkeletonGraphic(string characterId)
    {
        return InstantiateComponent<SkeletonGraphic>("CharacterSpine/" + characterId);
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
