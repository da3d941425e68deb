/*
 * Mail popup with a virtualised list. InitMail copies the chosen tab's mails into mailDataList,
 * sizes the grid to the mail count times itemHeight and builds rows only near the scroll position.
 * Update calls UpdateItemByPos every frame, and it rebuilds the visible window when the top row
 * index changes. Rows leaving the window are moved aside and queued in a pool, and CreateItem
 * reuses them. InsertMail, RemoveMail and ScrollToItem change the data and force a refresh, while
 * the tab toggles switch the tab, reload the list, and update the checked marks, new-mail tips and
 * accept-all button.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.UI;
using UnityEngine;
using UnityEngine.UI;

public class MailBoxUI : PopupPanel
{
    [System.Serializable]
    public enum TabType
    {
        All,
        Gift,
        GiftRequest,
        FriendRequest,
        Other,
        ImportantMsg,
    }
    public GameObject MailItemBase;
    public RectTransform T_Grid;
    public ScrollRect scrollRect;
    public Button AcceptAllButton;

    /// <summary>
    /// Static handle to the live instance, set in Awake and cleared in OnDestroy.
    /// </summary>
    public static MailBoxUI current;

    [SerializeField]
    private Toggle _allToggle;
    [SerializeField]
    private GameObject _allCheckedObj;
    [SerializeField]
    private Toggle _giftToggle;
    [SerializeField]
    private GameObject _giftTip;
    [SerializeField]
    private GameObject _giftCheckedObj;

    [SerializeField]
    private Toggle _giftRequestToggle;
    [SerializeField]
    private GameObject _giftRequestTip;
    [SerializeField]
    private GameObject _giftRequestCheckedObj;

    [SerializeField]
    private Toggle _friendRequestToggle;
    [SerializeField]
    private GameObject _friendRequestTip;
    [SerializeField]
    private GameObject _friendRequestCheckedObj;

    [SerializeField]
    private Toggle _otherToggle;
    [SerializeField]
    private GameObject _otherTip;
    [SerializeField]
    private GameObject _otherCheckedObj;

    [SerializeField]
    private Toggle _importantMsgToggle;
    [SerializeField]
    private GameObject _importantMsgTip;
    [SerializeField]
    private GameObject _importantMsgCheckedObj;

    private TabType _currentTab;
    /// <summary>
    /// Setting this refreshes the checked marks but does not reload the mails; OnTabClick does the
    /// reload.
    /// </summary>
    public TabType CurrentTab
    {
        get { return _currentTab; }
        set
        {
            _currentTab = value;
            UpdateTabCheckedVisiable();
        }
    }
    /// <summary>
    /// ID of the mail that ScrollToItem jumped to. While it is set, vertical scrolling is off;
    /// removing that mail or clearing the list turns scrolling back on.
    /// </summary>
    string AimTarge;
    /// <summary>
    /// Row height in grid units. It places each row, sizes the grid and turns the grid's Y offset
    /// into a row index.
    /// </summary>
    int itemHeight = 157;
    /// <summary>
    /// Top row index from the last rebuild; it starts at -1 so the first forced call builds rows.
    /// </summary>
    int lastCenterIndex = -1;
    List<MailData> mailDataList;
    /// <summary>
    /// Live rows, keyed by their index in mailDataList.
    /// </summary>
    Dictionary<int, MailItemInfo> mailItemDic;
    /// <summary>
    /// Rows taken out of view. They stay active but are shifted off to the side until CreateItem
    /// reuses them.
    /// </summary>
    Queue<MailItemInfo> mailItemPool;
    protected override void Awake()
    {
        base.Awake();
        current = this;

        MailItemBase.SetActive(false);
        mailDataList = new List<MailData>();
        mailItemDic = new Dictionary<int, MailItemInfo>();
        mailItemPool = new Queue<MailItemInfo>();
        // Set directly rather than through OnTabClick, so only the checked marks update here and
        // no mails are loaded.
        CurrentTab = TabType.All;


    }

    public void OnAllTabClick()
    {
        // A toggle reports both turning on and turning off, and only the toggle turning on
        // switches the tab.
        if (_allToggle.isOn)
        {
            OnTabClick(TabType.All);
        }
    }

    public void OnGiftTabClick()
    {
        if (_giftToggle.isOn)
        {
            OnTabClick(TabType.Gift);
        }
    }

    public void OnGiftRequestTabClick()
    {
        if (_giftRequestToggle.isOn)
        {
            OnTabClick(TabType.GiftRequest);
        }
    }

    public void OnFriendRequestTabClick()
    {
        if (_friendRequestToggle.isOn)
        {
            OnTabClick(TabType.FriendRequest);
        }
    }

    public void OnOtherTabClick()
    {
        if (_otherToggle.isOn)
        {
            OnTabClick(TabType.Other);
        }
    }

    public void OnImportantMsgTabClick()
    {
        if (_importantMsgToggle.isOn)
        {
            OnTabClick(TabType.ImportantMsg);
        }
    }

    public void OnTabClick(TabType type)
    {
        // Picking the tab that is already current does nothing, so the list is not reloaded.
        if (type == CurrentTab)
            return;
        CurrentTab = type;
        InitMail(MailManager.current.GetMailListByType(CurrentTab));
    }

    private void UpdateTabCheckedVisiable()
    {
        _allCheckedObj.SetActive(CurrentTab == TabType.All);
        _giftCheckedObj.SetActive(CurrentTab == TabType.Gift);
        _giftRequestCheckedObj.SetActive(CurrentTab == TabType.GiftRequest);
        _friendRequestCheckedObj.SetActive(CurrentTab == TabType.FriendRequest);
        _otherCheckedObj.SetActive(CurrentTab == TabType.Other);
        _importantMsgCheckedObj.SetActive(CurrentTab == TabType.ImportantMsg);
    }

    void Update()
    {
        UpdateItemByPos(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        current = null;
    }

    protected override void OnShowEffectStart()
    {
        // MailManager is told about the show before the base show effect starts.
        MailManager.current.OnMailBoxUIShow();
        base.OnShowEffectStart();
    }

	public override bool CanEscape()
	{
		if (!base.CanEscape())
			return false;
		OnClose();
		return true;
	}

    public void InitMail(IList<MailData> datas)
    {
        // Clears the rows, the pool and the data, and resets the scroll position before the new
        // list is filled in.
        RemoveAll();
        for (int i = 0; i < datas.Count; i++)
        {
            mailDataList.Add(datas[i]);
        }
        T_Grid.sizeDelta = new Vector2(T_Grid.sizeDelta.x, mailDataList.Count * itemHeight);
        UpdateItemByPos(true);
        // Opening a specific tab marks all its mails as no longer new; the All tab leaves the
        // flags unchanged.
        if (CurrentTab != TabType.All)
        {
            for (int i = 0; i < mailDataList.Count; i++)
            {
                mailDataList[i].IsNew = false;
            }
        }
        MailManager.current.UpdateHasMailIDList();
        MailManager.current.UpdateHasReadImportantMailIDList();
        // Tips are recomputed after the IsNew flags change, so the tip on the tab just opened goes
        // off.
        UpdateTabTips();
        CheckAcceptAllState();
    }

    public void InsertMail(int index, MailData data)
    {
        // Rows from the insertion point onward are pooled because their indexes shift by one;
        // UpdateItemByPos then rebuilds the ones in view at their new positions.
        for (int i = index; i < mailDataList.Count; i++)
        {
            DestroyItem(i);
        }
        mailDataList.Insert(index, data);
        UpdateItemByPos(true);
        T_Grid.sizeDelta = new Vector2(T_Grid.sizeDelta.x, mailDataList.Count * itemHeight);
    }

    public void RemoveMail(string mailID)
    {
        int index = -1;
        // Searches from the end, so when IDs repeat, the last match is the one used.
        for (int i = mailDataList.Count - 1; i >= 0; i--)
        {
            if (mailDataList[i].ID == mailID)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            // Rows from the removed index onward are pooled because the later mails move up one
            // index; the forced update then places them again.
            for (int i = index; i < mailDataList.Count; i++)
            {
                DestroyItem(i);
            }
            mailDataList.RemoveAt(index);
            UpdateItemByPos(true);
            T_Grid.sizeDelta = new Vector2(T_Grid.sizeDelta.x, mailDataList.Count * itemHeight);

            // Removing the mail that ScrollToItem targeted turns vertical scrolling back on.
            if (mailID == AimTarge)
            {
                AimTarge = null;
                scrollRect.vertical = true;
            }
        }
        // Tips are updated even when no mail with that ID was found.
        UpdateTabTips();
    }

    public void RemoveAll()
    {
        var emu = mailItemDic.GetEnumerator();
        while (emu.MoveNext())
        {
            // Pooled rows are not in mailItemDic, so they are destroyed separately below.
            DestroyImmediate(emu.Current.Value.gameObject);
        }
        while (mailItemPool.Count > 0)
        {
            DestroyImmediate(mailItemPool.Dequeue().gameObject);
        }
        mailItemPool.Clear();
        mailItemDic.Clear();
        // Resets the scroll position to the top.
        T_Grid.anchoredPosition = new Vector2(0, 0);
        AimTarge = null;
        scrollRect.vertical = true;
        mailDataList.Clear();
        T_Grid.sizeDelta = new Vector2(T_Grid.sizeDelta.x, mailDataList.Count * itemHeight);
    }
    #region 接受全部
    /// <summary>
    /// 判断接受全部按钮是否可以交互
    /// </summary>
    public bool IsEnableAcceptAlBtn()
    {
        var result = false;
        switch (CurrentTab)
        {
            case TabType.All:
                // Passes the energy still missing, max minus current, and the button is enabled
                // when at least one ID comes back.
                var acceptIDs = MailManager.current.GetAcceptAll(Singleton<GameManager>.Instance.User.EnergyStatus.MaxEnergy - Singleton<GameManager>.Instance.User.EnergyStatus.Energy);
                result = acceptIDs.Count > 0;
                break;
            case TabType.Gift:
                var acceptGiftIDs = MailManager.current.GetAcceptAllGift(Singleton<GameManager>.Instance.User.EnergyStatus.MaxEnergy - Singleton<GameManager>.Instance.User.EnergyStatus.Energy);
                result = acceptGiftIDs.Count > 0;
                break;
            case TabType.GiftRequest:
                var acceptGiftRequestIDs = MailManager.current.GetAcceptAllGiftRequest();
                result = acceptGiftRequestIDs.Count > 0;
                break;
            case TabType.FriendRequest:
                // Friend requests and Other never enable the button; ImportantMsg has no case, so
                // it stays false as well.
                result = false;
                break;
            case TabType.Other:
                result = false;
                break;
        }
        return result;
    }

    /// <summary>
    /// 检查并更新一键接受按钮的状态
    /// </summary>
    public void CheckAcceptAllState()
    {
        var isEnable = IsEnableAcceptAlBtn();
        AcceptAllButton.interactable = isEnable;
    }

    public void AcceptAll()
    {
        MailManager.current.AcceptAll();
    }
    #endregion

    public void OnClose()
    {
        MailManager.current.HideMailBoxUI();
    }

    /// <summary>
    /// 更新邮件Tab上的Tip
    /// </summary>
    private void UpdateTabTips()
    {
        UpdateTabTip(TabType.FriendRequest, _friendRequestTip);
        UpdateTabTip(TabType.Gift, _giftTip);
        UpdateTabTip(TabType.GiftRequest, _giftRequestTip);
        UpdateTabTip(TabType.Other, _otherTip);
        UpdateTabTip(TabType.ImportantMsg, _importantMsgTip);
    }

    /// <summary>
    /// Shows a tab's tip when any mail that MailManager lists for that tab is still new; a missing
    /// tip object is logged and skipped.
    /// </summary>
    private void UpdateTabTip(TabType tab, GameObject tabTip)
    {
        if (tabTip == null)
        {
            MTDebug.LogError("The tabTip's obj is null!");
            return;
        }
        List<MailData> list = MailManager.current.GetMailListByType(tab);
        bool haveNewMail = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].IsNew)
            {
                haveNewMail = true;
                break;
            }
        }
        tabTip.SetActive(haveNewMail);
    }


    private void UpdateItemByPos(bool force)
    {
        // Top visible row from the grid's Y offset; for example, offset 500 with height 157 gives
        // row 3.
        int index = (int)(T_Grid.anchoredPosition.y / itemHeight);
        if (lastCenterIndex == index && !force)
            return;
        lastCenterIndex = index;
        // The window runs from one row above the top row to five below it, so row 3 keeps rows 2
        // to 8 live, seven rows in all.
        int beginIndex = index - 1;
        int endIndex = index + 5;

        // Rows outside the window are pooled; DestroyItem does nothing for an index that has no
        // live row.
        for (int i = 0; i < mailDataList.Count; i++)
        {
            if (i >= beginIndex && i <= endIndex)
            {
                if (!mailItemDic.ContainsKey(i))
                {
                    CreateItem(i);
                }
            }
            else
            {
                DestroyItem(i);
            }
        }
    }

    private void CreateItem(int index)
    {
        MailData data = mailDataList[index];
        // An index that already has a live row just gets its data refreshed.
        if (mailItemDic.ContainsKey(index))
        {
            mailItemDic[index].Init(data);
            return;
        }
        MailItemInfo item = null;
        if (mailItemPool.Count > 0)
        {
            item = mailItemPool.Dequeue();
        }
        else
        {
            // A new row is parented without keeping its world position and is anchored to the
            // grid's top centre, which matches the downward offsets from CalculateItemPos.
            var go = GameObject.Instantiate(MailItemBase);
            go.SetActive(true);
            go.transform.SetParent(T_Grid, false);
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(0.5f, 1f);
            rt.anchorMax = new Vector2(0.5f, 1f);
            item = go.GetComponent<MailItemInfo>();
        }
        item.transform.localPosition = CalculateItemPos(index);
        item.name = data.ID;
        item.Init(data);
        mailItemDic.Add(index, item);
    }

    private void DestroyItem(int index)
    {
        if (mailItemDic.ContainsKey(index))
        {
            MailItemInfo item = mailItemDic[index];
            // A pooled row stays active and is shifted 1300 units to the right; CreateItem later
            // sets its position from its new index.
            item.transform.localPosition += new Vector3(1300, 0, 0);
            mailItemDic.Remove(index);
            mailItemPool.Enqueue(item);
        }
    }

    public void ScrollToItem(string mailid)
    {
        int index = -1;
        for (int i = mailDataList.Count - 1; i >= 0; i--)
        {
            if (mailDataList[i].ID == mailid)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            AimTarge = mailid;
            // Puts the target row at the top; for example, index 4 sets Y to 4 * 157 = 628.
            T_Grid.anchoredPosition = new Vector2(0, index * itemHeight);
            scrollRect.vertical = false;
            // Keeps the normalized position within 0..1 in case the offset runs past the end of
            // the content.
            if (scrollRect.verticalNormalizedPosition > 1)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
            else if (scrollRect.verticalNormalizedPosition < 0)
            {
                scrollRect.verticalNormalizedPosition = 0;
            }
            UpdateItemByPos(true);
        }
    }

    private Vector3 CalculateItemPos(int index)
    {
        // Row n sits n * itemHeight below the grid top and 3 units left of centre; for example,
        // row 2 is at Y -314.
        return new Vector3(-3, -index * itemHeight, 0) ;
    }
}
