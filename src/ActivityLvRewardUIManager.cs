/*
 * Queues the reward panels that activities show at level end and plays them one at a time inside a
 * UILevelReward. The constructor walks the ordered activity controllers, asks each level-side
 * controller for a panel, reparents it and wires its Still and Over callbacks back here, so the
 * queue follows controller order. TryShow pops the head and moves it to In. A click while that
 * panel is Still sends it Out, and when it reaches Over, Next shows the following panel or hides
 * the whole reward UI once the queue is empty. The two path getters return the first eligible
 * activity's asset.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityLvRewardUIManager {

    private UILevelReward _levelRewardUI;

    /// <summary>
    /// Holds panels not yet shown; TryShow removes the head, so after the last panel starts the
    /// list is empty.
    /// </summary>
    private LinkedList<ActivityLvRewardUI> _uiList = new LinkedList<ActivityLvRewardUI>();

    /// <summary>
    /// The panel on screen now; it stays null until the first successful TryShow.
    /// </summary>
    private ActivityLvRewardUI _currentActivityRewardUI;

    public ActivityLvRewardUIManager(UILevelReward uiLevelReward) {
        this._levelRewardUI = uiLevelReward;

        List<ActivityController> controllers = QuabeRex.Singleton<ActivityManager>.Instance.GetOrderAllControllers();
        // With no controllers the queue stays empty, and TryShow then returns false.
        if (controllers == null || controllers.Count == 0) {
            return;
        }

        foreach (var ctrler in controllers) {
            if (ctrler == null) {
                continue;
            }

            LevelActivityController levelActController = LevelController.Current.activityManager.GetLevelActivityController(ctrler.GetActivityType());
            if (levelActController == null) {
                continue;
            }

            // Null when the activity wants no reward UI this level, has no prefab path, or the
            // prefab fails to load.
            ActivityLvRewardUI ui = levelActController.GetRewardUIObj();
            if (ui == null) {
                continue;
            }

            ui.transform.SetParent(_levelRewardUI.transform);
            // Init hides the panel in Waiting, so it stays invisible until TryShow moves it to In;
            // Still then shows the continue text and Over advances the queue.
            ui.Init(this.OnAcitivityUIStill, this.Next);

            this._uiList.AddLast(ui);
        }
    }

    /// <summary>
    /// Takes the maximum over the queued panels, for example delays 0, 1.5 and 0.8 give 1.5. An
    /// empty queue gives 0.
    /// </summary>
    public float GetHideDelayTime() {
        float delayTime = 0f;
        foreach (var ui in _uiList) {
            if (delayTime < ui.HideDelayTime) {
                delayTime = ui.HideDelayTime;
            }
        }
        return delayTime;
    }

    /// <summary>
    /// Returns the first controller's path, in order, whose activity can award in this level and
    /// has a non-empty path; otherwise it returns an empty string.
    /// </summary>
    public string GetLevelRewardCharactorUIPath() {
        List<ActivityController> controllers = QuabeRex.Singleton<ActivityManager>.Instance.GetOrderAllControllers();
        if (controllers == null || controllers.Count == 0) {
            return string.Empty;
        }
        foreach (ActivityController controller in controllers) {
            if (controller == null) {
                continue;
            }
            LevelActivityController levelController = LevelController.Current.activityManager.GetLevelActivityController(controller.GetActivityType());
            if (null == levelController) {
                continue;
            }
            if (!levelController.CanGetAward()) {
                continue;
            }
            string path = levelController.GetLevelRewardChrarctorPath();
            if (string.IsNullOrEmpty(path)) {
                continue;
            }
            return path;
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses the same first-eligible rule as the character path, applied to the star asset.
    /// </summary>
    public string GetLevelRewardStarPath() {
        List<ActivityController> controllers = QuabeRex.Singleton<ActivityManager>.Instance.GetOrderAllControllers();
        if (controllers == null || controllers.Count == 0) {
            return string.Empty;
        }
        foreach (ActivityController controller in controllers) {
            if (controller == null) {
                continue;
            }
            LevelActivityController levelController = LevelController.Current.activityManager.GetLevelActivityController(controller.GetActivityType());
            if (levelController == null) {
                continue;
            }
            if (!levelController.CanGetAward()) {
                continue;
            }
            string path = levelController.GetLevelRewardStarPath();
            if (string.IsNullOrEmpty(path)) {
                continue;
            }
            return path;
        }
        return string.Empty;
    }

    /// <summary>
    /// 出现背景
    /// </summary>
    private void ShowBgEffect() {
        if (this._levelRewardUI.bgEffect != null) {
            this._levelRewardUI.bgEffect.gameObject.SetActive(true);

            if (this._levelRewardUI.bgEffect.AnimationState != null) {
                // "in" plays once on track 0 and "still_1" is queued to loop right after it, with
                // no added delay.
                this._levelRewardUI.bgEffect.AnimationState.SetAnimation(0, "in", false);
                this._levelRewardUI.bgEffect.AnimationState.AddAnimation(0, "still_1", true, 0);
            }
        }
    }

    private void HideBgEffect() {
        // "out" is requested only while the effect is active in the hierarchy, so an effect that
        // was never shown is left alone.
        if (this._levelRewardUI.bgEffect != null && this._levelRewardUI.bgEffect.gameObject.activeInHierarchy && this._levelRewardUI.bgEffect.AnimationState != null) {
            this._levelRewardUI.bgEffect.AnimationState.SetAnimation(0, "out", false);
        }
    }

   
    public bool TryShow() {
        // False tells the caller there is nothing to show; the background effect is not started in
        // that case.
        if (this._uiList.Count == 0) {
            return false;
        }

        // This also runs for every later panel reached through Next, so the background replays
        // "in" after each click sent it "out".
        ShowBgEffect();

        this._currentActivityRewardUI = this._uiList.First.Value;
        this._uiList.RemoveFirst();
        this._currentActivityRewardUI.SetState(ActivityLvRewardUI.State.In);

        return true;
    }

    public void OnClick() {
        // Call this only after TryShow has returned true. Clicks in any state other than Still are
        // ignored, so taps during the entrance animation do nothing.
        if (this._currentActivityRewardUI.statue == ActivityLvRewardUI.State.Still) {
            this._levelRewardUI.continueWord.gameObject.SetActive(false);
            HideBgEffect();
            this._currentActivityRewardUI.SetState(ActivityLvRewardUI.State.Out);
        }
    }

    private void OnAcitivityUIStill() {
        this._levelRewardUI.ShowContinueText(true);
    }

    /// <summary>
    /// Runs as the current panel's Over callback, after its exit has finished.
    /// </summary>
    private void Next() {
        if (this._uiList.Count == 0) {
            this._levelRewardUI.Hide();
        }
        else {
            this.TryShow();
        }
    }
}
