/*
 * Popup that plays a box-opening sequence and hands out its awards, with a BoxStage value gating
 * every tap. After the "in" animation the view waits for a tap on the box. That tap asks the
 * caller for the award list and plays "strike_2", whose Spine events spawn item views on bones
 * liwu_0 and liwu_1. A second tap flies the non-skin items away. Once every flying prop reports
 * back, skin awards go to the collect awards view, whose close event hides this panel; without
 * skins the panel hides at once.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class MonkeyBoxSaleGiftView : PopupPanel
{
    /// <summary>
    /// Passed in through _popupPanelAnimInfo.data. onBoxClicked returns the awards at the moment
    /// the box is tapped, and clearDelayInfo, if set, is called once the props have started flying.
    /// </summary>
    public class MonkeyBoxSaleGiftViewParams
    {
        public Func<List<SystemAwardItem>> onBoxClicked;
        public Action clearDelayInfo;
    }

    /// <summary>
    /// ShowAward covers the time the gift animation plays, during which overlay taps are ignored.
    /// </summary>
    private enum BoxStage
    {
        Showing,
        WaitForClickBox,
        ShowAward,
        WaitForClickContent,
        CollectPropView,
        CollectFurnitureView
    }

    private const float _FADE_TIME = 0.3f;

    [SerializeField]
    private RectTransform _itemViewScaleTrans;

    [SerializeField]
    private SkeletonGraphic _boxSpine;

    [SerializeField]
    private GameObject _introLang;

    [SerializeField]
    private GameObject _itemViewPrefab;

    [SerializeField]
    private BoneFollowerGraphic _boneFollower;

    [SerializeField]
    private GameObject _cotinureObj;

    [SerializeField]
    private GameObject _flyPropPrefab;

    [SerializeField]
    private SystemAwardItemView _flyItemView;

    [SerializeField]
    private GameObject _arrowObj;

    /// <summary>
    /// Skin awards are drawn at half size on their bone, props at full size.
    /// </summary>
    private readonly Vector3 _FURNITURE_SCALE = Vector3.one * 0.5f;
    private readonly Vector3 _PROP_SCALE = Vector3.one;

    private MonkeyBoxSaleGiftViewParams _panelParams;
    /// <summary>
    /// Maps each award to its on-bone view; Dictionary.Add throws on a duplicate key, so awards in
    /// one list must not compare equal.
    /// </summary>
    private Dictionary<SystemAwardItem, GameObject> _itemViewDic = new Dictionary<SystemAwardItem, GameObject>();
    private List<SystemAwardItem> _awards;
    private BoxStage _boxStage;
    /// <summary>
    /// Number of props still in flight; OnPropCollectViewDone counts it down.
    /// </summary>
    private int _flyItemCount;

    /// <summary>
    /// Invoked after the length of the "in" animation; only from then on does a box tap take
    /// effect.
    /// </summary>
    private void OnMonkeyBoxShowDone()
    {
        _boxStage = BoxStage.WaitForClickBox;
        SpineUtil.PlayAnim(_boxSpine, "strike_1", true);
        _introLang.RunAction(new MTFadeIn(_FADE_TIME));
        _arrowObj.RunAction(new MTFadeIn(_FADE_TIME));
    }

    /// <summary>
    /// Invoked once "strike_2" has played for its returned duration, which enables the second tap.
    /// </summary>
    private void OnGiftShowDone()
    {
        _boxStage = BoxStage.WaitForClickContent;
        SpineUtil.PlayAnim(_boxSpine, "still", true);
        _cotinureObj.RunAction(new MTFadeIn(_FADE_TIME));
    }

    /// <summary>
    /// Handles Spine events of the box skeleton. Event liwu_0 shows the first award and liwu_1 the
    /// second, so the award list needs two entries if both events fire.
    /// </summary>
    public void OnGiftAnimEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "liwu_0")
        {
            GenerateItemView(_awards[0], "liwu_0");
            SoundManager.Instance.PlayMonkeyBoxRewardSound();
        }
        else if (e.Data.Name == "liwu_1")
        {
            GenerateItemView(_awards[1], "liwu_1");
        }
    }

    /// <summary>
    /// Clones the item prefab under mainContent and pins it to the given bone through the clone's
    /// own BoneFollowerGraphic. The child named "Scaled" is then sized by award type.
    /// </summary>
    private void GenerateItemView(SystemAwardItem award, string boneName)
    {
        var itemView = Instantiate(_itemViewPrefab.gameObject);
        itemView.SetActive(true);
        var itemTrans = itemView.transform;
        itemTrans.parent = mainContent;
        itemTrans.localRotation = Quaternion.identity;
        itemTrans.localScale = Vector3.one;
        var boneFollower = itemView.GetComponent<BoneFollowerGraphic>();
        boneFollower.enabled = true;
        boneFollower.SetBone(boneName);
        itemView.GetComponent<SystemAwardItemView>().UpdateView(award);
        Vector3 scale;
        if (award.type == SysteItemType.Skin)
        {
            scale = _FURNITURE_SCALE;    
        }
        else
        {
            scale = _PROP_SCALE;
        }
        itemTrans.Find("Scaled").localScale = scale;

        _itemViewDic.Add(award, itemView);
    }

    /// <summary>
    /// Taps are acted on only in WaitForClickBox and WaitForClickContent; in every other stage only
    /// the base handler runs.
    /// </summary>
    public override void BoxOverlayClick()
    {
        base.BoxOverlayClick();
        if (_boxStage == BoxStage.WaitForClickBox)
        {
            // Awards are fetched only now, on the first tap, and are kept for the later steps.
            _awards = _panelParams.onBoxClicked();
            _boxStage = BoxStage.ShowAward;
            // Subscribed on each open; any earlier subscription is dropped first.
            _boxSpine.AnimationState.Event -= OnGiftAnimEvent;
            _boxSpine.AnimationState.Event += OnGiftAnimEvent;
            var duration = SpineUtil.PlayAnim(_boxSpine, "strike_2");
            _introLang.RunAction(new MTFadeOut(_FADE_TIME));
            _arrowObj.RunAction(new MTFadeOut(_FADE_TIME));
            Invoke("OnGiftShowDone", duration);
            SoundManager.Instance.PlayMonkeyBoxClickSound();
            SoundManager.Instance.PlayMonkeyBoxOpenSound(_FADE_TIME);
            // Replaces the shaking music started by PlayShakeBgm with the current map's music.
            SoundManager.Instance.PlayMapBGM(GameManager.Instance.User.CurrentMap);
        }
        else if(_boxStage == BoxStage.WaitForClickContent)
        {
            _cotinureObj.RunAction(new MTFadeOut(_FADE_TIME));
            // _boneFollower is turned off before the "out" animation plays.
            _boneFollower.enabled = false;
            _boxStage = BoxStage.CollectPropView;
            SpineUtil.PlayAnim(_boxSpine, "out");
            ShowPropCollectView(_awards);
        }
    }

    /// <summary>
    /// Runs once per landed prop and starts the skin step when the last one arrives. The stage
    /// check ignores callbacks that come after the view has moved on.
    /// </summary>
    private void OnPropCollectViewDone()
    {
        if (_boxStage == BoxStage.CollectPropView)
        {
            _flyItemCount--;
            // Does not fire if no props flew; ShowPropCollectView then starts the skin step
            // itself.
            if (_flyItemCount <= 0)
            {
                ShowFurnitureCollectView(_awards);
            }
        }
    }

    private void PlayShakeBgm()
    {
        SoundManager.Instance.PlayBGMusic(MonkeyBoxSaleController.SOUND_BOX_SHAKING_PATH, true, true);
    }

    /// <summary>
    /// Resets all state on each showing, because the panel can be reused: awards, stage, faded-out
    /// prompts, item map and fly count. The shaking music starts 0.7 seconds in, whatever the
    /// length of "in".
    /// </summary>
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _awards = null;
        _panelParams = _popupPanelAnimInfo.data as MonkeyBoxSaleGiftViewParams;
        _boxStage = BoxStage.Showing;
        var duration = SpineUtil.PlayAnim(_boxSpine, "in");
        _introLang.SetAlpha(0f);
        _boneFollower.enabled = false;
        _cotinureObj.SetAlpha(0f);
        _arrowObj.SetAlpha(0f);
        _itemViewDic.Clear();
        _flyItemCount = 0;
        Invoke("OnMonkeyBoxShowDone", duration);
        Invoke("PlayShakeBgm", 0.7f);
    }

    public override bool CanEscape()
    {
        return true;
    }

    /// <summary>
    /// Gathers the skin awards. With none, the panel hides; otherwise they go to the collect awards
    /// view and this view waits for its close event.
    /// </summary>
    private void ShowFurnitureCollectView(List<SystemAwardItem> awards)
    {
        _boxStage = BoxStage.CollectFurnitureView;

        var list = new List<SystemAwardItem>();
        foreach(var award in awards)
        {
            if(award.type ==  SysteItemType.Skin)
            {
                list.Add(award);
            }
        }

        if(list.Count == 0)
        {
            PopupPanelManager.Current.HideMonkeyBoxSaleGiftView(this);
            return;
        }

        PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(list, null, null, null, RewardBoxSourceType.MonkeyBoxSale, null, string.Empty, true, string.Empty, string.Empty, string.Empty));
        // Registered on each skin step and removed again in OnFurnitureCollectViewDone.
        EventManager.RegisterEvent<RewardBoxSourceType>("COLLECT_AWARDS_VIEW_CLOSED", OnFurnitureCollectViewDone);
    }

    /// <summary>
    /// Acts only on closes from the MonkeyBoxSale source while in CollectFurnitureView, then
    /// unregisters and hides the panel.
    /// </summary>
    private void OnFurnitureCollectViewDone(RewardBoxSourceType sourceType)
    {
        if(sourceType == RewardBoxSourceType.MonkeyBoxSale)
        {
            if (_boxStage == BoxStage.CollectFurnitureView)
            {
                EventManager.UnregisterEvent<RewardBoxSourceType>("COLLECT_AWARDS_VIEW_CLOSED", OnFurnitureCollectViewDone);
                PopupPanelManager.Current.HideMonkeyBoxSaleGiftView(this);
            }
        }
    }

    /// <summary>
    /// Skin awards fade out in place. Each other award gets a fly prop: it is parented to the
    /// award's item view at zero local position, then reparented to mainContent, which keeps its
    /// world position. The item view is hidden and the fly count raised before Fly starts.
    /// </summary>
    private void ShowPropCollectView(List<SystemAwardItem> awards)
    {
        for(int i = 0; i < awards.Count; ++i)
        {
            var award = awards[i];

            if(award.type ==  SysteItemType.Skin)
            {
                _itemViewDic[award].RunAction(new MTFadeOut(_FADE_TIME));
                continue;
            }

            var go = Instantiate(_flyPropPrefab);
            var trans = go.transform;
            trans.parent = _itemViewDic[award].transform;
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            trans.localRotation = Quaternion.identity;
            trans.parent = mainContent;
            go.GetComponent<SystemAwardItemView>().UpdateView(award);
            _itemViewDic[award].SetActive(false);
            var flyItem = go.GetComponent<FlyProp>();
            flyItem.item = award;
            _flyItemCount++;
            flyItem.Fly(null, OnPropCollectViewDone);
        }

        if(_panelParams.clearDelayInfo != null)
        {
            _panelParams.clearDelayInfo();
        }
        _boxStage = BoxStage.CollectPropView;
        // Example: two skins and no props leave the count at 0, so the skin step starts right away
        // instead of waiting on callbacks.
        if (_flyItemCount <= 0)
        {
            ShowFurnitureCollectView(awards);
        }
    }
}
