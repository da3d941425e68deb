/*
 * Swaps animation clips into a character's AnimatorOverrideController just before a state is
 * played, loading each clip from an asset bundle on first use. PlayCharactorAnim and
 * CrossFadeCharactorAnim call BeforePlayCharactorAnim, which gathers the requested state plus its
 * transition states from AnimatorTransitionsConfig and passes each one to LoadOverrideAnimClip.
 * _hasReplaceAnimClips remembers, per controller, which state names already received a clip, so an
 * applied clip is not loaded again.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapCharactorAnimatorOverridesController : MonoBehaviour
{
    private Dictionary<AnimatorOverrideController, List<string>> _hasReplaceAnimClips;

    private const string PrePath = @"Assets/Art/AbResources/HopEnv/CharactorAnimClips/{0}/{1}.anim";
    private const string DownLoadAnimPath = @"Assets/Art/AbResources/HopEnv/CharactorAnimDownLoad/{0}/{1}.anim";

    /// <summary>
    /// 在角色播放动画之前，替换掉状态机里的AnimClip
    /// </summary>
    public void BeforePlayCharactorAnim(Animator animator, string animName)
    {
        // Characters whose controller is not an override controller are played unchanged.
        if (animator.runtimeAnimatorController is AnimatorOverrideController)
        {
            List<string> waitToModifyAnimClip = new List<string>();
            waitToModifyAnimClip.Add(animName);

            string animatorName = animator.name;
            string cloneFlag = "(Clone)";
            // Instantiated objects carry a "(Clone)" suffix; stripping it gives the name the
            // configs are keyed by, e.g. "Hero(Clone)" becomes "Hero".
            if (animatorName.EndsWith(cloneFlag))
            {
                animatorName = animatorName.Substring(0, animatorName.Length - cloneFlag.Length);
            }
            AnimatorTransitionsConfig.Instance.GetTransitionsStates(animatorName, animName, ref waitToModifyAnimClip);
            if (AnimatorTransitionsConfig.Instance.defaultStates.ContainsKey(animatorName))
            {
                // The animator's configured default state is left out of loading.
                waitToModifyAnimClip.Remove(AnimatorTransitionsConfig.Instance.defaultStates[animatorName]);
            }
            for (int i = 0; i < waitToModifyAnimClip.Count; i++)
            {
                LoadOverrideAnimClip(animator, waitToModifyAnimClip[i]);
            }
        }
    }

    public void PlayCharactorAnim(Animator animator, string animName, int layer, float normalizedTime)
    {
        BeforePlayCharactorAnim(animator, animName);
        // The clip swap has to come before Play so the state starts with the replacement clip.
        animator.Play(animName, layer, normalizedTime);
    }

    public void CrossFadeCharactorAnim(Animator animator, string animName, float transitionDuration, int layer)
    {
        BeforePlayCharactorAnim(animator, animName);
        animator.CrossFade(animName, transitionDuration, layer);
    }

    private void LoadOverrideAnimClip(Animator animator, string animName)
    {
        if (_hasReplaceAnimClips == null)
        {
            _hasReplaceAnimClips = new Dictionary<AnimatorOverrideController, List<string>>();
        }
        if (animator == null)
        {
            MTDebug.LogError("[MapCharactorAnimatorOverridesController]Animator is null!");
            return;
        }
        AnimatorOverrideController controller = animator.runtimeAnimatorController as AnimatorOverrideController;
        if (controller == null)
        {
            return;
        }
        // Skips states that already received a clip on this controller.
        if (_hasReplaceAnimClips.ContainsKey(controller) && _hasReplaceAnimClips[controller].Contains(animName))
        {
            return;
        }
        AnimationClip oldClip = controller[animName];
        List<KeyValuePair<AnimationClip, AnimationClip>> tempList = new List<KeyValuePair<AnimationClip, AnimationClip>>();
        controller.GetOverrides(tempList);

        AnimationClip newClip = null;
        // Looks for the override entry whose original clip is named animName and has no override
        // yet; only such an entry triggers a load, and the search ends there.
        for (int i = 0; i < tempList.Count; i++)
        {
            AnimationClip currentInClip = tempList[i].Key;
            if (currentInClip == null) continue;
            if (currentInClip.name == animName)
            {
                if (tempList[i].Value == null)
                {
                    //为每一个需要过渡的动画读取替换动画片段
                    string cloneFlag = "(Clone)";
                    string animatorName = animator.name.EndsWith(cloneFlag) ? animator.name.Substring(0, animator.name.Length - cloneFlag.Length) : animator.name;
                    // Clips marked for download come from the download folder, others from the
                    // built-in clip folder; example: animator Hero and state Jump give
                    // .../CharactorAnimClips/Hero/Jump.anim.
                    if (AnimatorDownloadConfig.Instance.IsDownLoadAnim(animatorName, animName))
                    {
                        // The path uses the prefab name, with any "(Clone)" suffix stripped as in
                        // the config lookup above.
                        newClip = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<AnimationClip>(string.Format(DownLoadAnimPath, animatorName, animName));
                    }
                    else
                    {
                        newClip = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<AnimationClip>(string.Format(PrePath, animatorName, animName));
                    }
                    break;
                }
            }
        }

        // Only a loaded clip is applied and recorded, so a failed load is tried again on the next
        // play.
        if (newClip != null)
        {
            controller[animName] = newClip;
            
            if (!_hasReplaceAnimClips.ContainsKey(controller))
            {
                _hasReplaceAnimClips.Add(controller, new List<string>());
            }
            if (!_hasReplaceAnimClips[controller].Contains(animName))
            {
                _hasReplaceAnimClips[controller].Add(animName);
            }
        }

    }
}
