/*
 * Reward preview bubble that fills a grid with one view per reward and widens its background to
 * fit them. Opening and closing run 0.3-second scale curves, and a four-state machine follows
 * their progress. Callbacks at the end of each curve settle the state on Show or Hide. While fully
 * shown, it adds up the time it has been visible so an auto-close owner can read it.
 */
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

public class AwardsPreviewBubble : MonoBehaviour, IAutoCloseUI
{
    #region private property

    private enum PanelState
    {
        Show,
        Hide,
        AnimationIn,
        AnimationOut
    }

    /// <summary>
    /// For example, 3 rewards give a background width of 95 * 3 + 60 = 345.
    /// </summary>
    private const int EACH_GRID_WIDTH = 95;
    private const int PANEL_BORDER_WIDTH = 60;

    private PanelState _panelState = PanelState.Hide;

    #endregion

    #region public property

    /// <summary>
    /// The bubble already counts as showing while its open animation runs, so callers treat it as
    /// open at once.
    /// </summary>
    public bool IsUIShowing => _panelState == PanelState.AnimationIn || _panelState == PanelState.Show;
    public float TimeShowed => _timeShowed;
    #endregion

    #region

    [SerializeField] private RectTransform _rewardBg;
    [SerializeField] private Transform _rewardGrid;
    private float _timeShowed;

    #endregion

    private void Update()
    {
        if (_panelState == PanelState.Show)
        {
            _timeShowed += Time.deltaTime;
        }
    }

    public void Init(List<SystemAwardItem> rewards, GameObject progPrefab,GameObject goldPrefab)
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            GameObject prefab=null;
            // Diamond and unlimited-energy rewards use the gold prefab, and every other type uses
            // the prop prefab.
            if (rewards[i].type == SysteItemType.Diamond||rewards[i].type==SysteItemType.UnlimitEnergy)
            {
                prefab = goldPrefab;
            }
            else
            {
                prefab = progPrefab;
            }
            var award = GameObject.Instantiate(prefab, _rewardGrid);
            award.GetComponent<SystemAwardItemView>().UpdateView(rewards[i]);
        }

        var newBgSize = _rewardBg.sizeDelta;
        newBgSize.x = EACH_GRID_WIDTH * rewards.Count + PANEL_BORDER_WIDTH;
        _rewardBg.sizeDelta = newBgSize;

        _timeShowed = 0f;
    }

    public void OpenUI()
    {
        // Opening is allowed while a close animation runs, so a new open takes over from a pending
        // close.
        if (_panelState == PanelState.Hide || _panelState == PanelState.AnimationOut)
        {
            _rewardBg.gameObject.SetActive(true);
            var openAnimation = AssetUtility.CreateCurveTemplate("Dialog_in");
            // The scale is reset to one before the curve starts, so it does not begin from
            // whatever scale the close animation left.
            _rewardBg.transform.localScale = Vector3.one;
            openAnimation.target = _rewardBg.transform;
            openAnimation.info.duration = .3f;
            openAnimation.isExecute = true;
            openAnimation.endCallBack = OnPanelShowDone;

            _panelState = PanelState.AnimationIn;
        }
    }

    void OnPanelShowDone()
    {
        _panelState = PanelState.Show;
    }

    public void CloseUI()
    {
        // Closing does nothing when the bubble is already hidden or closing, so a repeated call
        // does not restart the out animation.
        if (_panelState == PanelState.Hide || _panelState == PanelState.AnimationOut)
        {
            return;
        }

        _timeShowed = 0;
        _panelState = PanelState.AnimationOut;
        var openAnimation = AssetUtility.CreateCurveTemplate("Dialog_out");
        openAnimation.target = _rewardBg.transform;
        openAnimation.info.duration = .3f;
        openAnimation.isExecute = true;
        openAnimation.endCallBack = OnPanelHideDone;
    }

    void OnPanelHideDone()
    {
        _panelState = PanelState.Hide;
        // The background is deactivated only after the out curve ends, so the animation stays
        // visible while it plays.
        _rewardBg.gameObject.SetActive(false);
    }
}
