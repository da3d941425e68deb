/*
 * Plays the Easter egg step of the level reward screen. Start restores the egg slots earned before
 * this level and the progress fill. AddOneEgg then shows a big egg for the newest count, and
 * OnClickEgg flies it into its slot. When the flight ends, UpdateProgress animates the fill; on a
 * full set it flies the energy reward (FlyEnergy), otherwise it hides the reward panel. The egg
 * count and skins are read from the Easter user model on every access, through a fresh controller
 * lookup.
 */
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Actions;

public class EasterDayActivityLvRewardUI : MonoBehaviour
{
    public SkeletonGraphic _bigEgg;
    public SkeletonGraphic[] _eggs;
    public SkeletonGraphic _energy;
    public Image _progressImage;
    private Text _energyTimeText;
    /// <summary>
    /// Kept as a float so the fill divisions below are fractional, e.g. 3 / 5f = 0.6.
    /// </summary>
    private const float _maxEggCount = 5f;
    /// <summary>
    /// When eggsCount reads 0 the property reports lastEggsCount instead, so the "_eggsCount - 1"
    /// slot indexing below still points at a real slot.
    /// </summary>
    private int _eggsCount
    {
        get
        {
            return _userModel.eggsCount == 0 ? _userModel.lastEggsCount : _userModel.eggsCount;
        }
    }
    private const string ADD_EGG_ANIM_NAME = "strike";
    private const string STILL_EGG_ANIM_NAME = "still_2";
    private UILevelReward _uiLevelReward;
    public UILevelReward UILevelReward
    {
        get
        {
            if(_uiLevelReward == null)
            {
                // The parent lookup runs once; the result is cached for later calls.
                _uiLevelReward = this.transform.GetComponentInParent<UILevelReward>();
            }
            return _uiLevelReward;
        }
    }

    EasterDayActivityController _controller
    {
        get
        {
            // Fetched again on every access; after logging, this returns null when no Easter
            // controller exists.
            var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.EasterDay, false) as EasterDayActivityController;
            if (controller == null)
            {
                MTDebug.LogError("[EasterDayActivityLvRewardUI] EasterDayActivityController is null");
                return null;
            }
            return controller;
        }
    }

    EasterDayActivityUserModel _userModel
    {
        get
        {
            return _controller.GetUserModel() as EasterDayActivityUserModel;
        }
    }

    void Start()
    {
        for (int i = 0; i < _userModel.eggsSkin.Length; i++)
        {
            // Only slots before the newest egg are filled here; the newest one is animated in by
            // OnClickEgg. For example, with a count of 3, slots 0 and 1 get their skins and slot 2
            // stays empty.
            if (i >= _eggsCount - 1)
            {
                break;
            }
            _eggs[i].Skeleton.SetSkin(_userModel.eggsSkin[i]);
            _eggs[i].AnimationState.SetAnimation(0, STILL_EGG_ANIM_NAME, false);
        }
        // Requires a child named TimeText under the energy skeleton.
        _energyTimeText = _energy.transform.Find("TimeText").GetComponent<Text>();
        _energyTimeText.text = EasterDayActivityController.ENEGY_AWARD_ITEM.numToString();
        // Runs without animation, so the fill jumps straight to (count - 1) / 5, e.g. 0.4 for a
        // count of 3.
        StartCoroutine(UpdateProgress(_eggsCount - 1));
    }

    /// <summary>
    /// With anim, the fill moves from (cur - 1) / 5 to cur / 5, e.g. 0.4 to 0.6 for cur 3. The step
    /// is deltaTime per frame, so the move lasts about one second. Without anim, the fill is set at
    /// once.
    /// </summary>
    IEnumerator UpdateProgress(int cur, bool anim = false, System.Action callback = null)
    {
        if (anim)
        {
			float progress = 0;
	        while (progress < 1)
	        {
				progress += Time.deltaTime;
				// Mathf.Lerp clamps its t to 0..1, so overshooting 1 on the last frame leaves the
				// fill at exactly cur / 5.
				_progressImage.fillAmount = Mathf.Lerp((cur - 1) / _maxEggCount, cur / _maxEggCount, progress);
				yield return 0;
        	}

            // A full set plays strike_2, fades the energy amount text, waits 1 s and calls the
            // callback. Any other count plays strike_1 and hides the panel after 1 s; the callback
            // is not used in that branch.
            if (_eggsCount >= Mathf.RoundToInt(_maxEggCount))
            {
                _energy.AnimationState.SetAnimation(0, "strike_2", false);
                _energy.AnimationState.AddAnimation(0, "still", true, 0);
                _energyTimeText.gameObject.RunAction(new MTFadeOut(0.8f));
                yield return new WaitForSeconds(1);
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                _energy.AnimationState.SetAnimation(0, "strike_1", false);
                _energy.AnimationState.AddAnimation(0, "still", true, 0);
                yield return new WaitForSeconds(1);
                Hide();
            }
        }
        else
        {
            _progressImage.fillAmount = cur / _maxEggCount;
        }
        yield return 0;
    }

    /// <summary>
    /// Shows the big egg in the newest egg's skin and shows the continue text; OnClickEgg is the
    /// next step.
    /// </summary>
    public void AddOneEgg()
    {
        _bigEgg.gameObject.SetActive(true);
        _bigEgg.Skeleton.SetSkin(_userModel.eggsSkin[_eggsCount - 1]);
        _bigEgg.AnimationState.SetAnimation(0, "in", false);
        _bigEgg.AnimationState.AddAnimation(0, "still", true, 0);
        UILevelReward.ShowContinueText(true);
    }

    public void OnClickEgg()
    {
        // Reparenting keeps the world position, so the local offsets computed below are in this
        // object's space.
        UILevelReward.ShowContinueText(false);
        _bigEgg.AnimationState.SetAnimation(0, "fly", false);
        _bigEgg.AnimationState.AddAnimation(0, "out", false, 1f);
        _bigEgg.transform.SetParent(this.transform, true);

        var target = _eggs[_eggsCount - 1];
        var flyEggCurve = AssetUtility.CreateCurveTemplate("Eggs_fuhuo_FlyCurve1");
        flyEggCurve.target = _bigEgg.transform;
        // The curve moves the big egg by its offset to the target slot, less 10 on each axis.
        flyEggCurve.info.distanceX = target.transform.localPosition.x - _bigEgg.transform.localPosition.x - 10;
        flyEggCurve.info.distanceY = target.transform.localPosition.y - _bigEgg.transform.localPosition.y - 10;
        // On arrival, the slot takes the egg's skin and plays strike then still. The fill is then
        // animated up to the full count, with FlyEnergy as the full-set callback.
        flyEggCurve.endCallBack = () =>
        {
            target.Skeleton.SetSkin(_userModel.eggsSkin[_eggsCount - 1]);
            target.AnimationState.SetAnimation(0, ADD_EGG_ANIM_NAME, false);
            target.AnimationState.AddAnimation(0, STILL_EGG_ANIM_NAME, false, 0);

            StartCoroutine(UpdateProgress(_eggsCount, true, FlyEnergy));
        };

        var particlePath = "Effects/Particle/Easter_Eggs/Eggs_flying_nei";
        var particle = AssetUtility.InstantiatePrefab(particlePath, true, true, true);
        // Attached at the egg's origin, so the particle travels with it.
        particle.transform.SetParent(_bigEgg.transform, false);
        particle.transform.localPosition = Vector3.zero;

        // 立即执行
        flyEggCurve.isExecute = true;
    }

    private void FlyEnergy()
    {
        FlyProp flyProp = _energy.GetComponent<FlyProp>();
        flyProp.item = EasterDayActivityController.ENEGY_AWARD_ITEM;
        // One callback hides the energy icon. The other removes the controller's delayed energy
        // entry from the energy view and hides the UILevelReward two parents up after 0.5 s.
        flyProp.Fly(() => {
            _energy.gameObject.SetActive(false);
        }, () => {
            UserInfo.Current.energyPropertyView.RemoveDelayInfo(_controller.delayInfoEnergy);
            base.gameObject.RunActions(
                new MTDelayTime(0.5f),
                new MTCallFunc(transform.parent.parent.GetComponent<UILevelReward>().Hide)
                );
        }, "Effects/Particle/Gold/Heart_flying_Particle", false);
    }

    private void Hide()
    {
        this.UILevelReward.Hide();
    }
}
