/*
 * Loads a Spine UI animation prefab under this object, then plays an entrance clip once followed
 * by a looping idle clip. FadeAway later switches track 0 to the exit clip, and it does nothing
 * unless AddAnim found a SkeletonGraphic.
 */
using UnityEngine;

public class CharactorCommonReward : MonoBehaviour
{
    private Spine.Unity.SkeletonGraphic spineAnim;
    public const string ANIN_NAME_IN = "ruchang";
    public const string ANIN_NAME_STILL = "zan";
    public const string ANIN_NAME_OUT = "chuchang";

    public void FadeAway()
    {
        if (spineAnim != null)
        {
            // SetAnimation clears track 0, so the looping idle stops and the exit clip plays once.
            spineAnim.AnimationState.SetAnimation(0, ANIN_NAME_OUT, false);
        }
    }
    public void AddAnim(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        GameObject spineObj =  AssetUtility.InstantiatePrefab(path,true,true, true);
        if (spineObj == null)
        {
            return;
        }
        spineAnim = spineObj.GetComponentInChildren<Spine.Unity.SkeletonGraphic>();

        if (spineAnim == null)
        {
            MTDebug.LogError("没有spine动画：" + path);
            // The prefab is hidden rather than destroyed, and spineAnim stays null.
            spineObj.SetActive(false);
            return;
        }

        spineObj.transform.SetParent(transform);
        spineObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        spineObj.GetComponent<RectTransform>().anchoredPosition3D = Vector2.zero;
        spineObj.transform.localScale = Vector2.one;
        spineObj.transform.localRotation = Quaternion.identity;

        // With zero delay, the looping idle starts when the entrance clip ends.
        spineAnim.AnimationState.AddAnimation(0, ANIN_NAME_IN, false,0.0f);
        spineAnim.AnimationState.AddAnimation(0, ANIN_NAME_STILL, true, 0.0f);
    }


}
