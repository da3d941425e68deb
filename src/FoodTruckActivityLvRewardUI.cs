/*
 * Level reward popup content for the truck event: it loops the strike animation for the current
 * food count, plays the scoop drop on tap, and 2.8 seconds later, at a milestone with awards,
 * spawns reward icons that fly away on a second tap before the parent UILevelReward hides. State
 * is read from the controller each time, so its count and currAwards must already reflect the win.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using QuabeRex.Actions;

public class FoodTruckActivityLvRewardUI : MonoBehaviour {
    public SkeletonGraphic _iceCream;

    List<Transform> _rewardTrans;
    Transform _rewardPivot;
    int _flyPropCount = 0;

    int CurStep { get { return CurUserModel == null ? 0 : CurUserModel.foodCount; } }

    FoodTruckActivityController CurController
    {
        get
        {
            FoodTruckActivityController controller = ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B);
            if (controller == null)
            {
                return null;
            }
            return controller;
        }
    }

    FoodTruckActivityUserModel CurUserModel
    {
        get
        {
            if (CurController != null) {
                return CurController.GetUserModel<FoodTruckActivityUserModel> ();
            }
            return null;
        }
    }

    /// <summary>
    /// Strike shows the previous count: step 16 gives strike_15_long, step 5 gives strike_4; spawn
    /// names run from previous to current, e.g. 4_5.
    /// </summary>
    string CurStepStrikeAnimName { get { return CurStep == 16 ? string.Format("strike_{0}_long", CurStep - 1) : string.Format("strike_{0}", CurStep - 1); } }

    string CurStepSpawnAnimName { get { return string.Format("{0}_{1}", CurStep - 1, CurStep); } }

    private UILevelReward _uiLevelReward;

    public UILevelReward UILevelReward
    {
        get
        {
            if (_uiLevelReward == null)
            {
                _uiLevelReward = this.transform.GetComponentInParent<UILevelReward>();
            }

            return _uiLevelReward;
        }
    }

    void Start () {
        _iceCream.AnimationState.SetAnimation(0, CurStepStrikeAnimName, true);
    }

    public void OnClickPlay() {
        _iceCream.AnimationState.SetAnimation(1, CurStepSpawnAnimName, false);
        SoundManager.Instance.PlayIceCreanDrop();
        this.gameObject.RunActions(new MTDelayTime(2.8f), new MTCallFunc(ShowReward));
    }

    void ShowReward() {
        // Rewards appear only at milestone counts with stored awards; otherwise the popup hides.
        // Icons spawn at the RewardPivot child named after the step, and the tap handler is wired
        // only once they exist.
        if ((CurStep == 2 || CurStep == 5 || CurStep == 9 || CurStep == 15 || CurStep == 18 || CurStep == 23 || CurStep == 30) && CurController.currAwards != null) {
            List<SystemAwardItem> rewards = CurController.currAwards;
            if (rewards != null) {
                _rewardPivot = transform.Find(string.Format("IceCreamSpine/RewardPivot{0}", CurStep));
                Transform _target = transform.Find("TargetTrans");
                _target.SetParent(this._iceCream.transform);
                SoundManager.Instance.PlayIceCreanRewardFlyIn();
                _rewardTrans = MiscUtils.CreateGiftRewards (rewards, _rewardPivot, _target, delegate {
                    this.gameObject.AddComponent<UnityEngine.UI.UIRaycast> ();
                    EventTriggerListener.Get (this.gameObject).onClick = OnClickReward;
                    UILevelReward.ShowContinueText(true);
                });
            } else {
                Hide();
            }
        } else {
            Hide();
        }
    }

    /// <summary>
    /// Unsubscribes first so a second tap does nothing, removes the controller's held-back energy
    /// and diamond entries before icons fly, and hides 0.5 seconds after the last flight ends.
    /// </summary>
    public void OnClickReward(GameObject obj) {
        EventTriggerListener.Get (this.gameObject).onClick -= OnClickReward;
        UILevelReward.ShowContinueText(false);
        if (_rewardTrans != null) {
            UserInfo.Current.energyPropertyView.RemoveDelayInfo(CurController.currEnergyDelayInfo);
            UserInfo.Current.goldPropertyView.RemoveDelayInfo(CurController.currGoldDelayInfo);
            for (int i = 0; i < _rewardTrans.Count; i++) {
                // Copy of i so each callback hides its own icon.
                int index = i;
                FlyProp propIcon = _rewardTrans [index].GetComponentInChildren<FlyProp> ();
                propIcon.Fly (delegate() {
                    _rewardTrans [index].gameObject.SetActive (false);
                }, delegate() {
                    _flyPropCount++;
                    if (_flyPropCount == _rewardTrans.Count) {
                        this.gameObject.RunActions (new MTDelayTime (0.5f), new MTCallFunc (Hide));
                    }
                });
            }
        }
    }

    void Hide ()
    {
        UILevelReward.Hide();
    }
}
