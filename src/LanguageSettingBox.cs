/*
 * Shows a popup that lists each active language as a clone of a template row, marks the current
 * language as selected, then scrolls the list so the selected row comes into view.
 * OnShowEffectStart builds the rows and enters DelayBeforeScroll. Update adds frame time to the
 * state timer and after 0.12 s switches to Scrolling, and on that switch SetState works out the
 * clamped target offset. Update then moves the holder by the curve value times that target until
 * the clamped curve reaches 1. Picking a row opens a confirmation box through the popup manager,
 * and when that box fires its ON_SURE event this popup closes itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class LanguageSettingBox : PopupPanel {
    [HideInInspector]
    public List<LanguageSettingBoxItem> allItems = new List<LanguageSettingBoxItem>();
    /// <summary>
    /// Template row. Its parent is the holder that scrolls, each clone copies its scale, rotation
    /// and pivot, and it is hidden once the clones exist.
    /// </summary>
    public LanguageSettingBoxItem firstItem;
    private RectTransform _itemsHolder;
    private LanguageSettingBoxItem curSelectedItem;
    /// <summary>
    /// Holder Y offset where the scroll ends. It is computed only on entering Scrolling and kept
    /// within 0 to holder height minus view height.
    /// </summary>
    private float _scrollTargetPosY;
    [SerializeField]
    AnimationCurve _scrollSpeedChangeCurve;
    /// <summary>
    /// Seconds spent in the current state; SetState resets it to 0 on each real change of state.
    /// </summary>
    private float _stateTime;
    private State _state;
    private enum State {
        None,
        DelayBeforeScroll,
		Scrolling,
        ScrollOver,
    }
	/// <summary>
	/// Back or escape closes this popup only when the base class allows escape, and returns true to
	/// report that it was handled.
	/// </summary>
	public override bool CanEscape()
	{
		if (!base.CanEscape())
			return false;
		OnClose();
		return true;
	}
    public void OnClose()
    {
        PopupPanelManager.Current.HideLanguageSettingBox(this);
    }

    protected override void Awake()
    {
        base.Awake();
        // Paired with UnregisterEvent in OnDestroy, so the handler is registered for as long as
        // this object exists.
        EventManager.RegisterEvent(LanguageSettingComfirmBox.ON_SURE, OnSureChangeLanguage);
        // The holder is the template's parent, so clones parented there move with it when it
        // scrolls.
        _itemsHolder = firstItem.transform.parent.GetComponent<RectTransform>();
    }

    private void OnSureChangeLanguage() {
        OnClose();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent(LanguageSettingComfirmBox.ON_SURE, OnSureChangeLanguage);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
    }

    void Update()
    {
        _stateTime += Time.deltaTime;


        switch (_state)
        {
            case State.DelayBeforeScroll:
                // Fixed 0.12 s wait after the rows are built before the scroll starts.
                if (_stateTime > 0.12f)
                {
                    SetState(State.Scrolling);
                }
                break;
            case State.Scrolling:
                // Time is scaled by 3, so the curve is sampled at 0.3 when _stateTime is 0.1, and
                // a curve whose last key is at t = 1 finishes after about 0.33 s.
                float sv = Mathf.Clamp01(_scrollSpeedChangeCurve.Evaluate(_stateTime * 3));
                // Y is progress times the target, so the holder moves from 0 to _scrollTargetPosY
                // while its X stays unchanged.
                _itemsHolder.anchoredPosition = new Vector2(_itemsHolder.anchoredPosition.x, sv * _scrollTargetPosY);
                // Exact equality works because Clamp01 returns 1 for any curve value at or above
                // 1; a curve that never reaches 1 keeps the state in Scrolling.
                if (sv == 1f)
                {
                    SetState(State.ScrollOver);
                }
                break;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        firstItem.containerBox = this;
        int i = 0;
        foreach (var k in LangConfig.ActiveLang)
        {
            // One clone per entry of LangConfig.ActiveLang, and index follows the order in which
            // those entries are enumerated.
            LanguageSettingBoxItem cell = GameObject.Instantiate<LanguageSettingBoxItem>(firstItem);
            cell.transform.SetParent(firstItem.transform.parent);
            cell.transform.localScale = firstItem.transform.localScale;
            cell.transform.localRotation = firstItem.transform.localRotation;
            cell.transform.localPosition = Vector3.zero;
            (cell.transform as RectTransform).pivot = (firstItem.transform as RectTransform).pivot;
            
            cell.index = i;
            i++;
            cell.langKeyCode = k;
            // Only the row whose code equals the current language is selected and remembered as
            // the scroll target.
            if (k == LangConfig.Current.CurLangCode)
            {
                cell.OnSelect();
                curSelectedItem = cell;
            }
            else
            {
                cell.OnDeselect();
            }
        }
        // Hides the template so that only the clones are visible.
        firstItem.gameObject.SetActive(false);

        SetState(State.DelayBeforeScroll);
    }

    /// <summary>
    /// Does not change the language here; the confirmation box receives the code and applies it
    /// only if the player confirms.
    /// </summary>
    public void OnLangSelect(LanguageSettingBoxItem item)
    {
        PopupPanelManager.Current.ShowLanguageSettingComfirmBox(item.langKeyCode);
    }

    void SetState(State s) {
        // Re-entering the state already active is ignored, so the timer is not reset.
        if (_state == s)
            return;
        _stateTime = 0;
        _state = s;
        switch(_state) {
            case State.Scrolling:
			{
                float lowest = 0;
                float highest = 0;
                float viewHeight = ((RectTransform)_itemsHolder.parent).rect.height;
                // Largest offset is content height minus visible height; for example, content 1000
                // and view 400 give 600.
                highest = (_itemsHolder.sizeDelta.y - (viewHeight));

                RectTransform rt = curSelectedItem.GetComponent<RectTransform>();
                // Aims to put the row about half a view below the top. Row Y -700 with view 400
                // gives -(-700 + 200) = 500, which lies within 0..600 and is kept. Row Y -100
                // gives -100, which is clamped up to 0.
                _scrollTargetPosY = -(rt.anchoredPosition.y + viewHeight * 0.5f);
                _scrollTargetPosY = Mathf.Clamp(_scrollTargetPosY, lowest, highest);

                break;
			}
        }
    }
}
