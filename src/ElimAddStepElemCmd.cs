/*
 * Eliminating an add-step element plays a flight effect and adds moves to the level. A copy of the
 * element plays its show animation at the board cell, is reparented into the UI effects holder
 * and, after a delay, flies along an animation curve with a trailing particle effect. The command
 * finishes in its first Update, so the moves are added in Done long before the flight ends. The
 * top bar learns of the new count only when the flight callback fires.
 */
using UnityEngine;

public class ElimAddStepElemCmd : ElimElementCmd {

    public ElimAddStepElemCmd(ElementModel elem):base(elem, -1) {
        
    }

    public override void Start() {
        base.Start();
       

    }

    public override void Update(float deltaTime) {
        // Everything happens in one frame: the flight runs on the action system and continues
        // after this command reports Done.
        StartFly();
        Done();
    }

    private void StartFly() {
        var eleView = LevelController.Current.currGridView.GetElement(_element);
        GameObject flyView = AssetUtility.CreateElement(_element).gameObject;
        // The new element view is parked far off-screen until the start position is applied
        // further down.
        flyView.transform.position = new Vector3(-9999, -9999, 0);
        var startPos = eleView.transform.position;
        var sAnimation = flyView.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        sAnimation.state.SetAnimation(0, "AddStep_show", false);
        var delayTime = 0.84f;
        var effectController = EffectController.Current;
        effectController.ShowEffectAndDestroy("Effects/Particle/target/target_flying", new Vector2(_element.col, _element.row), 0f, 2f, 1f, null, null, 12345f, null);
        flyView.transform.position = startPos;
        // Reparenting keeps the world position, and the next line then resets the local z to 0.
        flyView.transform.SetParent(effectController.uiEffectsHolder, true);
        flyView.transform.localPosition = new Vector3(flyView.transform.localPosition.x, flyView.transform.localPosition.y, 0);
        effectController.uiEffectsHolder.GetComponent<SortingLayerHelper>().Refresh();

        QuabeRex.Actions.MTActionExtension.RunActions(flyView, new QuabeRex.Actions.MTDelayTime(delayTime), new QuabeRex.Actions.MTCallFunc(() => {
            effectController.ItemFlyToTargetByAnimCurve(flyView, 0,  true, 0f, 1, UpdateMoveDisplay, false, false);
            // UI fx
            var effect = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying2");
            effect.transform.SetParent(flyView.transform.parent);
            effect.transform.localPosition = flyView.transform.localPosition;

            effectController.ItemFlyToTargetByAnimCurve(effect, 0, true, 1f, 1, null, false, true);
        }));
    }
    

    /// <summary>
    /// Passed as the flight's completion callback, so it reads the move count after Done has
    /// already increased it.
    /// </summary>
    private void UpdateMoveDisplay() {
        QuabeRex.EventManager.ExecuteEvent(LevelTopBar.MOVES_START_UPDATE, LevelController.Current.level.moves);

    }

    protected override void Done() {
        if (LevelController.Current.PlayStep != LevelPlayStep.JammingTime) {
            // The element's subType is the number of moves added; with 10 moves and subType 5 the
            // level goes to 15, and the tracker receives 10 and 15.
            int incMove = _element.subType;
            LevelController.Current.level.moves += incMove;
            
            if (LevelController.Current.trackAddFiveDetail)
            {
                Tracker.Instance.TrackAddFiveDetail(TrackAddFiveDetailActionType.ElimAddStepElement, LevelController.Current.level.moves - incMove, LevelController.Current.level.moves);
            }
        }
        
        base.Done();
    }
}
