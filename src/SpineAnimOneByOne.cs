using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays its Spine animations one after another: PlayAnim starts the first and queues the rest, the
/// last looping when loopLast is set.
/// </summary>
public class SpineAnimOneByOne : MonoBehaviour
{
    public SkeletonAnimation spine;
    public string[] animNames;
    public bool loopLast;

    public void PlayAnim()
    {
        if (spine == null || animNames == null || animNames.Length == 0)
        {
            return;
        }
        for (int i = 0; i < animNames.Length; i++)
        {
            bool loop = loopLast && i == animNames.Length - 1;
            if (i == 0)
            {
                spine.AnimationState.SetAnimation(0, animNames[i], loop);
            }
            else
            {
                spine.AnimationState.AddAnimation(0, animNames[i], loop, 0f);
            }
        }
    }
}
