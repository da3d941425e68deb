/*
 * Shows the spring tree reward info. For each tree, an item view draws the needed water count, the
 * expired and completed marks, and the award icons from the tree's config and the user's tree
 * data. The panel redraws the items when it opens, but only if the tree controller is open, and it
 * closes when the controller's close event fires or when the controller is not open once the show
 * finishes. The open source is kept for tracking. When the panel was opened from the spring sale
 * main popup, closing it reopens that popup while the promotion is still running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SpringTreeInfoItemUI
{
    public SpringTreeType treeType;
    /// <summary>
    /// 文本-需要水滴
    /// </summary>
    public Text textNeedWaterCount;
    /// <summary>
    /// 已过期
    /// </summary>
    public GameObject expiredMark;
    /// <summary>
    /// 已获得
    /// </summary>
    public GameObject completedMark;
    /// <summary>
    /// 奖励item图标
    /// </summary>
    public List<SystemAwardItemView> awardItemViews = new List<SystemAwardItemView>();

    /// <summary>
    /// 刷新UI
    /// </summary>
    /// <param name="treeConfItem">树的配置信息</param>
    /// <param name="treeInfo">tree的具体数据</param>
    public void Refresh(SpringTreeConfItem treeConfItem, SpringTreeInfo treeInfo)
    {
        // A missing config leaves the row as it was. A missing treeInfo simply clears both marks.
        if (treeConfItem == null)
        {
            return;
        }
        expiredMark.SetActive(treeInfo != null && treeInfo.status == SpringTreeStatus.Expired);
        completedMark.SetActive(treeInfo != null && treeInfo.status == SpringTreeStatus.GotAward);
        
        textNeedWaterCount.text = "X" + treeConfItem.luxuriantNeedWaterCount;
        // Views are filled up to the shorter of the two lists, and the second loop then hides the
        // views left over. With 4 views and 2 awards, views 0 and 1 are shown and views 2 and 3
        // are hidden. With more awards than views, the extra awards are not shown.
        for (int i = 0; i < awardItemViews.Count && i < treeConfItem.awardItems.Count; ++i)
        {
            awardItemViews[i].gameObject.SetActive(true);
            awardItemViews[i].UpdateView(treeConfItem.awardItems[i]);
        }
        for (int i = treeConfItem.awardItems.Count; i < awardItemViews.Count; ++i)
        {
            awardItemViews[i].gameObject.SetActive(false);
        }
    }
}

public class SpringTreeInfoUI : PopupPanel
{
    public static void OpenView(string source)
    {
        var popupPanelAnimInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(SpringTreeInfoUI));
        if (popupPanelAnimInfo != null)
        {
            // The source is carried on the anim info, and OnShowEffectStart copies it into
            // _source.
            popupPanelAnimInfo.trackV4 = source;
            PopupPanelManager.Current.ShowBox(popupPanelAnimInfo);
        }
    }

    private string _source;

    public List<SpringTreeInfoItemUI> treeInfoItemUIs = new List<SpringTreeInfoItemUI>();
    
    public void CloseView()
    {
        if (!IsHiding())
        {
            var popupPanelAnimInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(SpringTreeInfoUI));
            if (popupPanelAnimInfo != null)
            {
                // The source check is done before the hide starts. The main popup closed itself
                // when it opened this panel, so it is brought back here, but only while the
                // promotion is still open.
                bool shouldShowPromotionAfterClose = _source == Tracking.TrackingConst.SpringSale_TreeInfo_Source_MainUI;
                HidePopupPanel(popupPanelAnimInfo);
                if (shouldShowPromotionAfterClose)
                {
                    if (PromotionSpring.Instance.IsOpen)
                    {
                        PopupPanelManager.Current.ShowPromotionUI(PromotionSpring.Instance.AllGift, PromotionSpring.Instance.MainUIType, "Redirect", true, true);
                    }
                }
            }
        }
    }
    
    void RegisterEvents()
    {
        UnregisterEvents();
        QuabeRex.EventManager.RegisterEvent(SpringTreeController.EventID_Close, OnSpringTreeClosed);
    }
    void UnregisterEvents()
    {
        QuabeRex.EventManager.UnregisterEvent(SpringTreeController.EventID_Close, OnSpringTreeClosed);
    }
    void OnSpringTreeClosed()
    {
        CloseView();
    }
    
    void RefreshView()
    {
        for (int i = 0; i < treeInfoItemUIs.Count; ++i)
        {
            SpringTreeConfItem confItem = SpringTreeConf.Instance.GetTreeConfItem(treeInfoItemUIs[i].treeType);
            // The config is looked up per tree type, together with the user's saved tree state. A
            // null state still refreshes the row, just without any mark.
            SpringTreeInfo treeDataItem = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<SpringTreeDataModel>().GetTree(treeInfoItemUIs[i].treeType);
            treeInfoItemUIs[i].Refresh(confItem,treeDataItem);
        }
    }
    void ClearView()
    {
        UnregisterEvents();
    }
    
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _source = _popupPanelAnimInfo.trackV4;
        Tracking.Tracker.Instance.TrackSpringTreeInfoUI(Tracking.TrackingConst.SpringSale_TreeInfo_Show_Action,_source);
        // Events and the redraw are skipped when the controller is not open, and OnShowEffectDone
        // then closes the panel.
        if (SpringTreeController.instance != null && SpringTreeController.instance.isOpen)
        {
            RegisterEvents();
            RefreshView();
        }
    }
    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (SpringTreeController.instance == null || !SpringTreeController.instance.isOpen)
        {
            CloseView();
        }
    }
    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracking.Tracker.Instance.TrackSpringTreeInfoUI(Tracking.TrackingConst.SpringSale_TreeInfo_Close_Action,_source);
    }
    protected override void OnHideEffectDone()
    {
        // The subscription is removed before the base hide completes.
        ClearView();
        base.OnHideEffectDone();
    }
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        CloseView();
        return true;
    }
}
