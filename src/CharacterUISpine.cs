/*
 * UI holder for a Spine character graphic. UpdateView takes the character id from the part of the
 * skin id before the first underscore. It rebuilds the SkeletonGraphic child only when that
 * character changes, then applies the skin and animation. If the skeleton is not yet valid, it
 * stores them as the graphic's starting values instead. On the first enable, the inspector values
 * are applied unless an earlier UpdateView already succeeded.
 */
using Spine.Unity;
using UnityEngine;

public class CharacterUISpine : MonoBehaviour
{
    public string initSkinId;
    public string initAnimationName;
    public bool loop;

    SkeletonGraphic _sg;
    private string _currCharacterId;

    private bool _init;
    void OnEnable()
    {
        // _init becomes true only after a successful UpdateView, so a failed first call leaves the
        // inspector defaults to be tried on the next enable.
        if (!_init)
        {
            UpdateView(initSkinId, initAnimationName, loop);
        }
    }

    public bool UpdateView(string skinId_, string animationName_, bool loop_)
    {
        if (string.IsNullOrEmpty(skinId_) || string.IsNullOrEmpty(animationName_))
        {
            return false;
        }

        // For example, the skin id "hero_02" gives the character id "hero".
        var slashPos = skinId_.IndexOf('_');
        var characterId = skinId_.Substring(0, slashPos);

        // A different character needs a different skeleton asset, so the old graphic is destroyed
        // and a new one is created.
        if (_sg != null && _currCharacterId != characterId)
        {
            Destroy(_sg.gameObject);
            _sg = null;
            _currCharacterId = string.Empty;
        }

        if (_sg == null)
        {
            _sg = AssetUtility.CreateCharacterSkeletonGraphic(characterId);
            if (_sg == null)
            {
                return false;
            }
            _currCharacterId = characterId;
            _sg.transform.SetParent(transform, false);
        }

        // The corrected name is used only for the skin, while the character id above comes from
        // the uncorrected string.
        skinId_ = GameConfig.CorrectCharactorName(skinId_);
        //不论Update是否已经执行过，直接设置节点都可以
        if (_sg.IsValid)
        {
            _sg.Skeleton.SetSkin(skinId_);
            var anim = _sg.SkeletonData.FindAnimation(animationName_);
            _sg.AnimationState.SetAnimation(0, anim, loop_);
            // The pose is applied at time 0 right away, so the first rendered frame already shows
            // the new animation.
            _sg.Skeleton.PoseWithAnimation(anim, 0);
        }
        //如果Update没执行，此时skeleton没初始化，缓存设置，等待初始化完毕后设置
        else
        {
            _sg.initialSkinName = skinId_;
            _sg.startingAnimation = animationName_;
            _sg.startingLoop = loop_;
        }

        //标记为要求初始化
        _init = true;
        return true;
    }

    public void ResetMat()
    {
        if (_sg == null)
        {
            return;
        }

        // Clearing the material leaves the graphic to fall back on its default material.
        _sg.material = null;
    }

    public SkeletonGraphic GetSpine()
    {
        return _sg;
    }
}
