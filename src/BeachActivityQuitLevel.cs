/*
 * Quit-confirmation popup for beach activity levels. On show it caches the beach controller and
 * records tracking action "0". If the current level can still give awards, the shovel row shows
 * the current energy and the shovel at that position is remembered. KeepPlaying and OnClose act
 * only when the panel is not mid-transition. Each sets its delay, runs the base behaviour, records
 * tracking action "1" or "2", and plays a strike animation on the remembered shovel. TrackPanel
 * relies on the controller cached during show.
 */
using UnityEngine;
using Spine.Unity;

public class BeachActivityQuitLevel : LevelActivityQuitConfirm
{
    [SerializeField] private SkeletonGraphic[] _shovels;
    /// <summary>
    /// Left unassigned when the level can give no awards, so later strike animations are skipped.
    /// </summary>
    private SkeletonGraphic _curShovel;

    [SerializeField] private SkeletonGraphic _tiffiny;

    private BeachActivityController _controller;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent,false);
        TrackPanel("0");
        var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent, false);
        if (controller!=null && controller.IsCanGetAwardsInLevel(QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            int curShovelIndex = controller.GetCurEnergy(false);
            // The clamp keeps energy inside the array. With 3 shovels and energy 5 the index
            // becomes 2, so shovels 0 and 1 loop "still_1" and shovel 2 loops "still_2". A
            // negative energy maps to shovel 0.
            curShovelIndex = Mathf.Clamp(curShovelIndex, 0, _shovels.Length - 1);
            for (int i = 0; i < curShovelIndex; i++)
            {
                _shovels[i].AnimationState.SetAnimation(0, "still_1", true);
            }
            for (int i = curShovelIndex + 1; i < _shovels.Length; i++)
            {
                _shovels[i].AnimationState.SetAnimation(0, "still_0", true);
            }
            _curShovel = _shovels[curShovelIndex];
            _curShovel.AnimationState.SetAnimation(0, "still_2",true);
        }

        _tiffiny.AnimationState.SetAnimation(0, "strike_2", false);
    }

    public override void KeepPlaying()
    {
        if (!IsShowingOrHiding())
        {
            // Delay is set before the base call so the base continue logic uses it.
            _continueDelayTime = 0.5f;
            base.KeepPlaying();
            TrackPanel("1");
            if (_curShovel != null)
                _curShovel.AnimationState.SetAnimation(0, "strike_1", false);
            _tiffiny.AnimationState.SetAnimation(0, "strike_1", false);
        }
    }

    public override void OnClose()
    {
        if(!IsShowingOrHiding())
        {
            _quitDelayTime = 0.9f;
            base.OnClose();
            TrackPanel("2");
            SoundManager.Instance.PlayCandelabraSound(SoundManager.CandelabraSoundType.LitFirstOrSecondCandle);
            if (_curShovel != null)
                _curShovel.AnimationState.SetAnimation(0, "strike_2", false);
        }
    }

    private void TrackPanel(string action)
    {
        if (_controller != null)
        {
            // Only quitting ("2") reports remaining energy, read after base.OnClose has run.
            // Showing and continuing report -1.
            int energy = -1;
            if (action == "2")
            {
                energy = _controller.GetUserModel<BeachActivityUserModel>().energyLeft;
            }
            // Nothing is tracked when no beach controller was found at show time.
            Tracker.Instance.TrackBeachLostPanel(action, energy, _controller.GetConfig().LevelGroup, _controller.GetConfig().Id);
        }
    }
}
