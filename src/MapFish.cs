/*
 * Keeps a fish cycling through random animations, picking a new one on each Complete event.
 */
using UnityEngine;
using Spine.Unity;

public class MapFish : MonoBehaviour
{
    public string[] AnimName = new string[] { "moren_1", "moren_2", "moren_3", "moren_4", "tiaoyue" };

    private SkeletonAnimation _fishAnim;
    private string _currFishAnim;

    void Start()
    {
        _fishAnim = gameObject.GetComponent<SkeletonAnimation>();
        if (_fishAnim == null)
        {
            return;
        }

        _fishAnim.AnimationState.Complete += OnAnimComplete;
        PlayFishAnim();
    }

    public void PlayFishAnim()
    {
        // Up to AnimName.Length draws try for a name other than the current one; if every draw
        // repeats it, the animation is left unchanged.
        for (int i = 0; i < AnimName.Length; i++)
        {
            int index = Random.Range(0, AnimName.Length);
            if (_currFishAnim != AnimName[index])
            {
                _fishAnim.AnimationName = AnimName[index];
                _currFishAnim = AnimName[index];
                break;
            }
        }
    }

    public void OnAnimComplete(Spine.TrackEntry trackEntry)
    {
        PlayFishAnim();
    }
}
