/*
 * Quit-confirm panel for a level during the Halloween activity. On show it sets each shovel's
 * animation from the player's remaining energy and plays the _tiffiny animation. Its continue and
 * quit actions track the choice and play strike animations.
 */
using UnityEngine;
using Spine.Unity;

public class HalloweenPromptQuitLevel : LevelActivityQuitConfirm
{
    [SerializeField]
    private SkeletonGraphic[] _shovels;
    private SkeletonGraphic _curShovel;
    [SerializeField]
    private SkeletonGraphic _tiffiny;
    /// <summary>
    /// -1 means no shovel was set up on this showing, so the continue and quit actions skip
    /// _curShovel.
    /// </summary>
    int remainEnergy = -1;
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        remainEnergy = -1;
        Tracker.Instance.TrackHalloweenLostPanel("0", 9);

        var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A, false);
        if (controller != null && QuabeRex.Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            remainEnergy = controller.GetCurEnergy(false);
            // Example with five shovels and energy 2: shovels 0 and 1 play still_1, shovel 2
            // becomes current with still_2, and shovels 3 and 4 play still_0. Energy 7 clamps to
            // 4.
            remainEnergy = Mathf.Clamp(remainEnergy, 0, _shovels.Length - 1);
            for(int i = 0; i < remainEnergy; ++i)
            {
                _shovels[i].AnimationState.SetAnimation(0, "still_1", true);
            }
            for (int i = remainEnergy + 1; i < _shovels.Length; ++i)
            {
                _shovels[i].AnimationState.SetAnimation(0, "still_0", true);
            }
            _curShovel = _shovels[remainEnergy];
            _curShovel.AnimationState.SetAnimation(0, "still_2", true);
        }
        _tiffiny.AnimationState.SetAnimation(0, "strike_2", false);
    }

    public void KeepPlaying()
    {
        // Clicks during the show or hide transition are ignored.
        if (!IsShowingOrHiding())
        {
            _continueDelayTime = 0.5f;
            base.KeepPlaying();
            Tracker.Instance.TrackHalloweenLostPanel("1", 9);
            if (remainEnergy >= 0)
                _curShovel.AnimationState.SetAnimation(0, "strike_1", false);
            _tiffiny.AnimationState.SetAnimation(0, "strike_1", false);
        }
    }

    public void OnClose()
    {
        if (!IsShowingOrHiding())
        {
            // Quit uses a longer delay than continue (0.9 s against 0.5 s), and it is assigned
            // before the base call runs.
            _quitDelayTime = 0.9f;
            base.OnClose();
            Tracker.Instance.TrackHalloweenLostPanel("2", remainEnergy);
            if (remainEnergy >= 0)
                _curShovel.AnimationState.SetAnimation(0, "strike_2", false);
        }
    }
}
