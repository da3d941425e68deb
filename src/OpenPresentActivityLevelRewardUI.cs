/*
 * Plays the open-present reward after a level is cleared. On entering, it reports the earned award
 * to the tracker and picks the gift box skin from the award count and index. It then locks sibling
 * overlays, flips the parent's click mask and opens the gift view. The gift view's show and finish
 * callbacks move this panel to Still and then Over, and on Over the lock and the mask are undone.
 */
using UnityEngine;

public class OpenPresentActivityLevelRewardUI : ActivityLvRewardUI
{
    private CanvasGroup _canvasGroup;

    public override float HideDelayTime
    {
        get { return 1.6f; }
    }

    public override void Init(System.Action inOver, System.Action outOver)
    {
        // inOver is not passed on. Leaving the in-state is driven by the gift view's callbacks set
        // in SetStatueIn.
        base.Init(null, outOver);

        //获取父节点的白色遮罩，用于点击锁定
        _canvasGroup = transform.parent.GetComponent<CanvasGroup>();
    }

    protected override void SetStatueIn()
    {
        base.SetStatueIn();


        OpenPresentActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<OpenPresentActivityController>(ActivityType.OpenPresent, false);
        OpenPresentActivityUserModel userModel = controller.GetUserModel() as OpenPresentActivityUserModel;

        #region tracker

        var aws = OpenPresentConfig.Instance.GetAwards(controller.ConfigAwardCount, userModel.startLevel, userModel.levelPass);
        var index = OpenPresentConfig.Instance.GetAwardGotIndex(controller.ConfigAwardCount, userModel.startLevel, userModel.levelPass);
        Tracker.Instance.TrackOpenPresentGotPresent(controller.GetConfig().Id, index, aws);

        #endregion

        OpenGiftView.Data data = controller.GiftData;
        data.showCallback = () =>
        {
            SetState(State.Still);
        };
        data.finishCallBack = () =>
        {
            SetState(State.Over);
        };


        // With one award the skin is always lw_2. With two awards, index 1 or below gets lw_1 and
        // a higher index gets lw_2. Any other count leaves the skin as it was.
        if (controller.ConfigAwardCount == 1)
        {
            data.rewardBoxConfig.anim.Skeleton.SetSkin("lw_2");
        }
        else if (controller.ConfigAwardCount == 2)
        {
            if (index <= 1)
            {
                data.rewardBoxConfig.anim.Skeleton.SetSkin("lw_1");
            }
            else
            {
                data.rewardBoxConfig.anim.Skeleton.SetSkin("lw_2");
            }
        }

        UIBoxOverlay.StaticLockSibling();

        SwitchCanvasGroup();

        PopupPanelManager.Current.ShowOpenGiftView(data);
    }

    protected override void SetStatueOver()
    {
        UIBoxOverlay.StaticUnLockSibling();

        SwitchCanvasGroup();

        base.SetStatueOver();
    }

    /// <summary>
    /// This toggles the flag instead of setting it, so calls must come in pairs: one in SetStatueIn
    /// and one in SetStatueOver. A single unpaired call leaves the mask the wrong way round.
    /// </summary>
    private void SwitchCanvasGroup()
    {
        if (_canvasGroup != null)
        {
            _canvasGroup.blocksRaycasts = !_canvasGroup.blocksRaycasts;
        }
    }
}
