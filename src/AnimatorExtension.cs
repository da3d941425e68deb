using UnityEngine;

public static class AnimatorExtension
{
    // Get a reliable AnimatorStateInfo without time lag.
    public static AnimatorStateInfo GetEffectiveAnimatorStateInfo(this Animator animator, int layerIndex)
    {
        // Forcing a zero-length update applies pending parameter changes before reading state.
        // During a transition the upcoming state is returned instead of the current one.
        animator.Update(0f);
        AnimatorStateInfo result = animator.GetCurrentAnimatorStateInfo(layerIndex);
        if (animator.IsInTransition(layerIndex))
        {
            result = animator.GetNextAnimatorStateInfo(layerIndex);
        }

        return result;
    }

    // Length of the controller's clip of that name; 0 when the controller has no such clip.
    public static float GetClipDuration(this Animator animator, string clipName)
    {
        if (animator.runtimeAnimatorController == null)
        {
            return 0f;
        }
        foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
        {
            if (clip != null && clip.name == clipName)
            {
                return clip.length;
            }
        }
        return 0f;
    }
}
