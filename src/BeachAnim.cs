/*
 * Beach-type loading animation: it always shows a middle picture, built from one fixed prefab. If
 * that load gives null, the inherited setup falls back to the default picture.
 */
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;

public class BeachAnim : LoadingScreenAnim
{
    private const string MID_PIC_PATH = "Assets/Art/AbResources/Activity/BeachPartyEvent/LoadingAnimPicBeach.prefab";

    public override LoadingAnimType LoadingType
    {
        get { return LoadingAnimType.BeachAnim; }
    }

    protected override bool WillShowMidPic()
    {
        return true;
    }

    protected override GameObject GetPicObj()
    {
        return AssetUtility.InstantiatePrefab(MID_PIC_PATH, true, true, true);
    }
}
