/*
 * Base for map buttons that count down a promotion's remaining time. Update asks the promotion for
 * seconds only when the local countdown is used up. It then counts down locally with unscaled
 * time, rewrites the label only when the whole-second value changes, and destroys the entry once
 * the promotion reports no time left. UpdateView, also called on resume, forces a fresh query, or
 * destroys the entry if the promotion can no longer show. Clicks open the pre-open or main UI
 * depending on phase. CompareTo puts open promotions before pre-open ones, then orders by entry
 * priority.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public abstract class PromotionEntry : MapButtonEntry {

	protected abstract IPromotion _promotion { get; }
	/// <summary>
	/// Last second count written to the label. The -1 start value forces the first write.
	/// </summary>
	private int _lastLeftTime = -1;
	/// <summary>
	/// Local countdown in seconds; any value at or below zero makes Update re-query the promotion.
	/// </summary>
	protected float _leftTime = -1f;

	protected abstract Text timeText{ get;}

	protected PromotionEntry() {
	}

	protected virtual void OnApplicationPause(bool pause){
		if (!pause) {
			UpdateView ();
		}
	}

	protected virtual void ShowPreopenUI(){
		if (PopupPanelManager.Current != null) {
			var uiType = _promotion.PreopenUIType;
			if (uiType != null) {
				PopupPanelManager.Current.ShowPromotionUI (_promotion.AllGift, uiType, "ClickBtn", false, false);
			}
		}
	}

	protected virtual void ShowOpenUI(){
		PopupPanelManager.Current.ShowPromotionUI (_promotion.AllGift, _promotion.MainUIType, "ClickBtn", false, true);
	}

	protected override void Update ()
	{
		base.Update ();
		if (state == State.Hide) {
			// While hidden, the countdown keeps running without queries, so it stays in step when
			// the entry shows again.
			_leftTime -= Time.unscaledDeltaTime;
			return;
		}
		if (_promotion == null || timeText == null) {
			return;
		}
		int leftTime = -1;

		// Example: a query returning 120 sets the countdown to 120 and the label to 120. After
		// 0.016 s, ceil(119.984) is still 120, so the label is not rewritten. Once the countdown
		// passes zero, the label shows 0 and the next frame queries again.
		if (_leftTime <= 0) {
			if (_promotion.IsPreOpen) {
				leftTime = _promotion.GetPreOpenLeftTime ();
			} else {
				leftTime = _promotion.GetCurrentGiftLeftTime ();
			}
			if (leftTime <= 0) {
				DestroyEntry ();
				return;
			}
			_leftTime = leftTime;
		} else {
			_leftTime -= Time.unscaledDeltaTime;
			leftTime = Mathf.Max(Mathf.CeilToInt (_leftTime), 0);
		}

		if (leftTime != _lastLeftTime) {
			_lastLeftTime = leftTime;
			timeText.text = UserInfo.FormatUnlimitedTime (leftTime);
		}
	}

	public override void OnClick ()
	{
		base.OnClick ();
		if (state == State.Stay) {
			if (_promotion.IsPreOpen) {
				ShowPreopenUI ();
			} else {
				if (_promotion.IsOpen) {
					ShowOpenUI ();
				}
			}
		}
	}

	public override void UpdateView ()
	{
		base.UpdateView ();
		if (_promotion.CanShow) {
			// Resetting to -1 makes the next Update fetch fresh time instead of trusting the local
			// countdown, which can drift while the app is paused.
			_leftTime = -1;
		} else {
			DestroyEntry ();
		}
	}

	public override int CompareTo (MapButtonEntry comparePart)
	{
		int baseVal = base.CompareTo (comparePart);
		if (baseVal != 0) {
			return baseVal;
		}

		if (!(comparePart is PromotionEntry)) {
			return baseVal;
		}

		// Without the manager the base result is returned, which is 0 at this point.
		if (Singleton<PromotionManager> .Instance == null) {
			return baseVal;
		}

		if (this == comparePart) {
			return 0;
		}
        
		System.Type type0 = GetType ();
		System.Type type1 = comparePart.GetType ();

		IPromotion p0 = Singleton<PromotionManager> .Instance.GetPromotionByMapButtonType (type0);
		IPromotion p1 = Singleton<PromotionManager> .Instance.GetPromotionByMapButtonType (type1);

		// An open promotion sorts ahead of a pre-open one whichever side it is on.
		if(p0.IsOpen && p1.IsPreOpen){
			return -1;
		}
		if(p0.IsPreOpen && p1.IsOpen){
			return 1;
		}
		if(p0.IsOpen && p1.IsOpen || p0.IsPreOpen && p1.IsPreOpen){
			int entryPriority0 = Singleton<PromotionManager>.Instance.GetEntryPriorityByMapButtonType(type0);
			int entryPriority1 = Singleton<PromotionManager>.Instance.GetEntryPriorityByMapButtonType(type1);
			// Same phase: lower priority value first, e.g. priorities 3 and 5 give -2, so this
			// entry sorts first.
			return entryPriority0 - entryPriority1;
		}
		// Pairs where either promotion is neither open nor pre-open compare as equal.
		return 0;
	}
}
