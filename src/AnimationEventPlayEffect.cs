/*
 * Spawns an effect prefab when an animation event fires: the string parameter is parsed into a
 * path, offset, follow flag and lifetime. The effect is placed at the offset from this object and
 * destroyed after its lifetime.
 */
using System;
using UnityEngine;
using QuabeRex.Actions;

[DisallowMultipleComponent]
public class AnimationEventPlayEffect : MonoBehaviour
{
    public void PlayEffect(String param)
    {
        AnimationEventParam itemInfo = AnimationEventParam.GenerateAnimationEventItem(param);
        GameObject go = AssetUtility.InstantiatePrefab(itemInfo.EffectPath, true, true, true);
        if (go != null)
        {
            go.SetActive(true);
            if (itemInfo.isFllow)
            {
                go.transform.SetParent(this.transform);
                go.transform.localPosition = itemInfo.Pos;
                go.transform.rotation = Quaternion.Euler(go.transform.rotation.eulerAngles + transform.rotation.eulerAngles);
            }
            else {
                go.transform.SetParent(this.transform);
                go.transform.localPosition = itemInfo.Pos;
                // Parenting first applies the offset in this object's space; detaching keeps that
                // world spot, so the effect no longer moves with this object.
                go.transform.SetParent(null);
                go.transform.rotation = Quaternion.Euler(go.transform.rotation.eulerAngles + transform.rotation.eulerAngles);
            }
            go.RunAction(new MTDestroy(itemInfo.existTime));
        }

    }
}
