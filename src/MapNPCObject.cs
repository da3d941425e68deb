/*
 * Shows one NPC through four Spine SkeletonAnimation children, one per facing, with only the
 * current one active. Controllers call SetAnimType to pick the facing and then PlayAnim on it.
 * SetVisible toggles the whole NPC and restores full opacity after a fade.
 */
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using CinemaDirector;

public class MapNPCObject : MonoBehaviour {
    public enum NPCAnimType
    {
        NPCLeftUp = 1,
        NPCRightUp = 2,
        NPCRight = 3,
        NPCLeft = 4,
    }
    private SkeletonAnimation _currentAnim = null;
    public SkeletonAnimation CurrentAnim
    {
        get { return _currentAnim; }
        set
        {
            // Activates only the matching child; a value that is none of the four hides all of
            // them.
            NPCLeft.gameObject.SetActive(NPCLeft == value);
            NPCLeftUp.gameObject.SetActive(NPCLeftUp == value);
            NPCRight.gameObject.SetActive(NPCRight == value);
            NPCRightUp.gameObject.SetActive(NPCRightUp == value);
            _currentAnim = value;
        }
    }
    public SkeletonAnimation NPCLeftUp;
    public SkeletonAnimation NPCRightUp;
    public SkeletonAnimation NPCRight;
    public SkeletonAnimation NPCLeft;

    public void SetVisible(bool enable)
    {
        this.gameObject.SetActive(enable);
        if(enable)
        {
            // Resets every facing, since the fade in MapNPCController only dims the one that was
            // current.
            NPCRight.gameObject.SetTransparent(1f);
            NPCRightUp.gameObject.SetTransparent(1f);
            NPCLeft.gameObject.SetTransparent(1f);
            NPCLeftUp.gameObject.SetTransparent(1f);
        }
    }

    public void PlayAnim(string animName, bool isLoop)
    {
        // Needs CurrentAnim, which stays null until SetAnimType runs. The setup pose is restored
        // first so bones from the previous animation do not carry over.
        CurrentAnim.Skeleton.SetToSetupPose();
        CurrentAnim.AnimationName = animName;
        CurrentAnim.loop = isLoop;
        CurrentAnim.Update();
    }
    public void SetAnimType(NPCAnimType type)
    {
        // Values outside the four cases leave CurrentAnim unchanged.
        switch (type )
        {
            case NPCAnimType.NPCLeft:
                CurrentAnim = NPCLeft;
                break;
            case NPCAnimType.NPCLeftUp:
                CurrentAnim = NPCLeftUp;
                break;
            case NPCAnimType.NPCRight:
                CurrentAnim = NPCRight;
                break;
            case NPCAnimType.NPCRightUp:
                CurrentAnim = NPCRightUp;
                break;
        }
    }
}
