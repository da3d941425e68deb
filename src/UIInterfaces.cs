/*
 * Declares UI contracts: auto-closing windows that report whether they show and for how long,
 * property views with show and hide animations and delayed-change events, escape checks, loop-list
 * item callbacks, and ordered actions typed by IOrderActionType whose Execute returns a bool.
 */
using System;
using System.Collections.Generic;

internal interface IAutoCloseUI
{
	void CloseUI();
	bool IsUIShowing { get; }
	float TimeShowed { get; }
}

public interface ICommonPropertyView
{
	Action OnDelayInfoChangedEvent { get; set; }
	Action OnDelayCompleteEvent { get; set; }
	bool HasDelayInfo { get; }
	bool HasDelayShow { get; }
	CommonPropertyViewType GetPropertyViewType();
	string GetPropertyKey();
	void PlayShowAnim();
	void PlayHideAnim();
	void UpdateView();
}

public interface IEscape
{
	bool CanEscape();
}

public interface IExampleHelper
{
	string GetItemName(int itemIndex);
	/// <summary>
	/// Same callback as ILoopListHelper.OnItemIndexChanged, with a list of ints passed in as well.
	/// </summary>
	void OnItemIndexChanged(LoopListItemBase item, int itemIndex, List<int> dataList);
}

public interface ILoopListHelper
{
	string GetItemName(int itemIndex);
	void OnItemIndexChanged(LoopListItemBase item, int itemIndex);
}

public interface IOrderAction
{
	IOrderActionType CurrOrderActionType();
	bool Execute();
}
