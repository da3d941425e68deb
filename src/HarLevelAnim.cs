/*
 * Hard-level loading animation: it inherits everything and reports HardLevelAnim, which also turns
 * on the middle picture.
 */
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;

public class HarLevelAnim : LoadingScreenAnim
{
    public override LoadingAnimType LoadingType
    {
        get { return LoadingAnimType.HardLevelAnim; }
    }

}
