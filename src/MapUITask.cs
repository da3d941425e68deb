/*
 * Shows the user's current tasks as a horizontal row of pooled item views inside a holder,
 * followed by a video-ads slot, or a "coming soon" panel when no task is active. Show copies and
 * then clears the user's record of the last completed and newly unlocked tasks, rebuilds the row
 * from that copy through UpdateView, and slides the items in. Half a second later Update starts
 * the completion sequence: the completed item fades away, then RefreshViewListWithAnimation shows
 * the unlocked items, moves the completed view to the tail of the list and animates the rest into
 * their new slots. Hide stops these animations and sets a flag so that a pending fade callback
 * does not refresh the row.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Actions;

using System;
using UnityEngine.UI;

public class MapUITask : MapUIBase
{
    /// <summary>
    /// Extra horizontal spacing added per index step in UpdateItemX. The holder width from
    /// UpdateHolderSize does not include it.
    /// </summary>
    private const float ITEM_GAP = 4.0f;
    public MapUIGift mapUIGift;
    public Transform commingsoon;
    [SerializeField]
    private MapUITaskItem _itemPrefab;
    [SerializeField]
    private GameObject _itemVideoAds;
    [SerializeField]
    private AdsButtonTask _adsButton;
    private CurveTemplate _commingSoonCurveIn;
    private CurveTemplate _commingSoonCurveOut;

    /// <summary>
    /// Pool of item views. Nodes from First through lastActiveItem show tasks and the nodes after
    /// it are hidden. The list always holds the prefab instance plus at least one clone.
    /// </summary>
    public LinkedList<MapUITaskItem> allItems = new LinkedList<MapUITaskItem>();

    /// <summary>
    /// Last node in use; null while the row is empty or the panel is hidden. Slide, size and
    /// refresh loops all stop at this node.
    /// </summary>
    public LinkedListNode<MapUITaskItem> lastActiveItem;
    private RectTransform _itemsHolder;
    private float _itemWidth;

    /// <summary>
    /// While set, OnInfoChanged does not mark the view for rebuild and RefreshViewListWithAnimation
    /// does not bring in the coming-soon panel.
    /// </summary>
    public bool itemClicked;
    /// <summary>
    /// Pending-rebuild flag, handled in Update only once _isAction is false.
    /// </summary>
    private bool _updateView;


    private bool _isAction;
    private float _actionTime = 0.5f;
    
    /// <summary>
    /// Snapshot taken in Show. It stays usable after the user's own copy is cleared, because the
    /// delayed completion sequence and layout reads rely on it.
    /// </summary>
    public TaskLastAndNewState taskLastAndNewState;

    public bool IsAction
    {
        get { return _isAction; }
        set { _isAction = value; }
    }

    public override void Show()
    {
        base.Show();

        itemClicked = false;
        _hided = false;
        _fadeAwayTask = null;

        // The ads button decides its own visibility first. The video-ads slot in the row then
        // copies that state, so the row size and layout count the slot only when the button is
        // shown.
        _adsButton.CheckVisibleAndSetActive(true);
        AdsButtonTask.forceShow = false;

        taskLastAndNewState = QuabeRex.Singleton<GameManager>.Instance.User.taskLastAndNewState.Copy();
        QuabeRex.Singleton<GameManager>.Instance.User.taskLastAndNewState.ClearTaskLastAndNewState();

        _itemVideoAds.SetActive(_adsButton.gameObject.activeSelf);

        ClearCurveTemplates();
        lastActiveItem = null;

        // Arms the 0.5 s countdown in Update. Until it ends, pending rebuilds from _updateView are
        // held back.
        _isAction = true;
        _actionTime = 0.5f;
        // Sets lastActiveItem, so the slide-in branch below and the target calculation after it
        // depend on this call running first.
        UpdateView(true);
        if (commingsoon.gameObject.activeSelf)
        {
            // Places the panel 3000 units to the right. The in-curve's distanceX of -3000 then
            // brings it back to its resting place.
            float distance = 3000;
            _commingSoonCurveIn.target.localPosition = Vector3.right * distance;
            _commingSoonCurveIn.isExecute = true;
        }
        else if (lastActiveItem != null)
        {
            int animIndex = 0;
            
            var itemNode = allItems.First;
            // do/while is safe because a non-null lastActiveItem implies the list is non-empty.
            // Each item gets a growing index, and the ads button takes the next index after the
            // last item.
            do
            {
                itemNode.Value.SlideIn(animIndex, _itemWidth);
                animIndex++;
                itemNode = itemNode.Next;
            } while (itemNode != null && itemNode != lastActiveItem.Next);

            if (_adsButton.gameObject.activeSelf)
            {
                _adsButton.SlideIn(animIndex, _itemWidth);
            }
        }

        mapUIGift.Show();

        foreach (var item in allItems)
        {
            item.flyAnimationTargetWorld = Vector3.zero;
        }
        // Target positions are the slots items will hold once the completed task is gone. Example:
        // width 200, two active tasks and an ads button gives taskCount 3. The first kept item is
        // at x = -300+100 = -200, and the second at -200+204 = 4.
        if (lastActiveItem != null
            && lastActiveItem.Value != allItems.First.Value)
        {
            //计算下 最后完成的任务的 初始化坐标
            UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
            List<string> activeTemps = user.GetTasks(TaskStatus.Active, TaskStatus.Build);
            bool hasAdsButton;
            hasAdsButton = _adsButton.gameObject.activeSelf;
            int taskCount = hasAdsButton ? 1 : 0;
            taskCount += activeTemps.Count;
            // Only advances past items that are not the completed task, so the items after it
            // close the gap.
            int currI = 0;
            foreach (var item in allItems)
            {
                if (item.taskKey != taskLastAndNewState.LastCompleteTask)
                {
                    Vector3 new_pos = item.transform.localPosition;
                    new_pos.x = (-_itemWidth * taskCount * 0.5f + _itemWidth * 0.5f + currI * (_itemWidth + ITEM_GAP));
                    item.flyAnimationTargetWorld = _itemsHolder.TransformPoint(new_pos);
                    currI++;
                }
                if (item == lastActiveItem.Value)
                {
                    break;
                }
            }
        }

    }

    private bool _hided;
    /// <summary>
    /// Stopping actions on the fading item keeps its FadeAway callback from firing. The _hided flag
    /// covers any callback that still arrives.
    /// </summary>
    public override void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        _hided = true;

        if (_fadeAwayTask != null)
        {
            _fadeAwayTask.gameObject.StopAllActions();
        }
        _fadeAwayTask = null;
        ClearCurveTemplates();
        if (commingsoon.gameObject.activeSelf)
        {
            // Curves are reusable (autoDestroy false), so only the execute flag needs setting
            // here.
            _commingSoonCurveOut.isExecute = true;
        }
        else if (lastActiveItem != null)
        {
            int animIndex = 0;

            var itemNode = allItems.First;
            do
            {
                itemNode.Value.SlideOut(animIndex, _itemWidth);
                animIndex++;
                itemNode = itemNode.Next;
            } while (itemNode != null && itemNode != lastActiveItem.Next);

            if (_adsButton.gameObject.activeSelf)
            {
                _adsButton.SlideOut(animIndex, _itemWidth);
            }
        }

        lastActiveItem = null;

        mapUIGift.Hide();

        base.Hide(delay, status, cutscene, type);
    }

    #region advs tutorial
    [SerializeField]
    private TutorialedObj _adsTutorial;
    bool _isPlayingAdsTuto;

    /// <summary>
    /// Refits the holder at once, because the ads tutorial flips the sign of the centering offset
    /// in UpdateHolderSize.
    /// </summary>
    void OnAdsTutoBegin()
    {
        _isPlayingAdsTuto = true;
        UpdateHolderSize();
    }

    void OnAdsTutoEnd()
    {
        _isPlayingAdsTuto = false;
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        _adsTutorial.onBegin += OnAdsTutoBegin;
        _adsTutorial.onEnd += OnAdsTutoEnd;

        _itemPrefab.mapUiTask = this;
        // The prefab instance lives in the holder and serves as the first pooled item. The item
        // width comes from its sizeDelta, so all items must share that width.
        _itemsHolder = _itemPrefab.transform.parent.GetComponent<RectTransform>();
        _itemWidth = _itemPrefab.GetComponent<RectTransform>().sizeDelta.x;

        CreateCommingSoonCurve();

        allItems.AddLast(_itemPrefab);
        //一定多生成一个，to avoid empty in transition animation
        allItems.AddLast(CreateItem());

        //先设置到屏幕外，等OnShow的时候在重设位置，这样可以在OnShow之前去拿position
        _itemPrefab.transform.localPosition = new Vector3(4000, _itemPrefab.transform.localPosition.y, _itemPrefab.transform.localPosition.z);
        // The ads-button-hide event removes the video slot and rebuilds the row without animation.
        QuabeRex.EventManager.RegisterEvent("ADS_BUTTON_HIDE", OnRewardBoxAdsButtonHide);
    }

    void CreateCommingSoonCurve()
    {
        float distance = 3000;
        // Both curves move the first child of commingsoon over 3000 units. The in-curve takes
        // about 0.77 s and the out-curve about 0.33 s, and Show and Hide reuse them.
        CurveTemplate t = AssetUtility.CreateCurveTemplate("window2_in");
        t.target = commingsoon.GetChild(0);
        t.info.duration = 0.76666665f;
        t.info.distanceX = -distance;
        t.info.autoDestroy = false;
        _commingSoonCurveIn = t;

        t = AssetUtility.CreateCurveTemplate("window2_out");
        t.target = commingsoon.GetChild(0);
        t.info.duration = 0.33333334f;
        t.info.distanceX = -distance;
        t.info.autoDestroy = false;
        _commingSoonCurveOut = t;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _adsTutorial.onBegin -= OnAdsTutoBegin;
        _adsTutorial.onEnd -= OnAdsTutoEnd;

        QuabeRex.EventManager.UnregisterEvent("ADS_BUTTON_HIDE", OnRewardBoxAdsButtonHide);
    }

    /// <summary>
    /// Reuses the node after lastActiveItem, or creates one at the tail if there is none. It then
    /// binds the task and places the item off screen at position animIndex, ready to animate in.
    /// lastActiveItem always ends on the node used.
    /// </summary>
    void ShowNextActiveItem(string taskKey, int animIndex)
    {
        LinkedListNode<MapUITaskItem> tmpNode;

        if (lastActiveItem == null)
        {
            tmpNode = allItems.First;
        }
        else
        {
            tmpNode = lastActiveItem = lastActiveItem.Next;
        }

        if (tmpNode == null)
        {
            MapUITaskItem newItem3 = CreateItem();
            allItems.AddLast(newItem3);
            tmpNode = allItems.Last;
        }

        MapUITaskItem ui_item = tmpNode.Value;
        ui_item.gameObject.SetActive(true);
        ui_item.ResetView(taskKey);
        ui_item.SetContentOutScreenPos(animIndex, _itemWidth);
        lastActiveItem = tmpNode;
    }

    void Update()
    {
        if (_isAction && _actionTime > 0 && !_hided)
        {
            _actionTime -= Time.deltaTime;
            // A negative LastCompleteTaskUiIndex means no task was completed, so the action simply
            // ends. Otherwise the completion sequence takes over and clears _isAction when it
            // refreshes.
            if (_actionTime <= 0)
            {
                if (taskLastAndNewState.LastCompleteTaskUiIndex >= 0)
                {
                    TaskCompleteKey(taskLastAndNewState.LastCompleteTask);
                }
                else
                {
                    _isAction = false;
                }
            }
        }
        if (!_isAction && _updateView)
        {
            UpdateView();
        }

        // Pressing Space runs the completion flow for itemToRemove. A null value only refreshes
        // the list without removing anything.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            TaskComplete(itemToRemove);
        }
    }
    public MapUITaskItem itemToRemove;

    //遍历所有的UI任务列表到指定任务的位置i
    public int GetItemIndex(MapUITaskItem item)
    {
        List<string> activeTemps = QuabeRex.Singleton<GameManager>.Instance.User.GetTasks(TaskStatus.Active, TaskStatus.Build);
        int currI = 0;
        foreach (var it in allItems)
        {
            if (item == it)
            {
                return currI;
            }

            if (it.taskKey != taskLastAndNewState.LastCompleteTask)
            {
                currI++;
            }
        }
        return -1;
    }

    public int newAddCount;
    void RefreshViewListWithAnimation(MapUITaskItem taskNeadRemove)
    {
        // Ending the action here lets a rebuild queued by _updateView run on the next Update.
        _isAction = false;


        //比如任务完成时，引导没有播完，不会走示顺序变化流程 需要播放完 才能显示
        if (taskNeadRemove != null && TaskConfig.Current.IsInGroup(taskNeadRemove.taskKey)
            && !TaskConfig.Current.IsGroupLast(taskNeadRemove.taskKey))
        {
            // A grouped task that is not the last in its group is not removed from the row.
            taskNeadRemove = null;
        }

        //新的显示
        if (taskNeadRemove != null)
        {
            taskNeadRemove.gameObject.SetActive(false);
        }
        List<string> newTask = taskLastAndNewState.NewUnlockedTask;
        for (var i = 0; i < newTask.Count; i++)
        {
            var t = newTask[i];
            if (!TaskConfig.Current.IsInGroup(t) || TaskConfig.Current.IsGroupFirst(t))
            {
                // Passes the index from the full unlocked list, so skipped grouped tasks still
                // take up an animation step.
                ShowNextActiveItem(t, i);
            }
        }

        LinkedListNode<MapUITaskItem> nodePre = null;
        LinkedListNode<MapUITaskItem> nodeAct = null;
        //挪动 原来的任务
        if (taskNeadRemove != null)
        {
            // Steps lastActiveItem back before the node is moved, so the in-use range keeps its
            // end in place.
            if (taskNeadRemove == lastActiveItem.Value)
            {
                lastActiveItem = lastActiveItem.Previous;
            }

            LinkedListNode<MapUITaskItem> tmpNode = allItems.Find(taskNeadRemove);
            // Moves the completed view to the tail by adding a new node and removing the old one.
            // The old node's neighbours are kept as the start points for the two animation sweeps.
            allItems.AddLast(taskNeadRemove);
            nodePre = tmpNode.Previous;
            nodeAct = tmpNode.Next;
            allItems.Remove(tmpNode);
        }
        else
        {
            nodeAct = allItems.First;
        }

        // Each item's world position is cached before the holder resizes and the slots are
        // reassigned, then restored. Items stay where they are on screen while their layout target
        // changes, and MoveContent animates the difference.
        foreach (var item in allItems)
        {
            item.CacheWorldPosition();
        }
        if (_adsButton.gameObject.activeSelf)
        {
            _adsButton.CacheWorldPosition();
        }

        UpdateHolderSize();

        int tmpI = 0;
        foreach (var item in allItems)
        {
            UpdateItemX(item.GetComponent<RectTransform>(), tmpI);
            item.RestoreCachedWorldPosition();
            tmpI++;
        }

        if (_adsButton.gameObject.activeSelf)
        {
            // The ads slot goes right after the last in-use item, counted with GetItemIndex so the
            // completed item is skipped.
            UpdateItemX(_itemVideoAds.GetComponent<RectTransform>(), lastActiveItem == null ? 0 : GetItemIndex(lastActiveItem.Value) + 1);
            _adsButton.RestoreCachedWorldPosition();
        }

        //以视频按钮之前为起始点，依次向左偏移
        int animIndex = 0;

        // Items before the removed one get indices that grow as the sweep moves left, away from
        // the gap.
        while (nodePre != null)
        {
            nodePre.Value.MoveContent(animIndex);
            nodePre = nodePre.Previous;
            animIndex++;
        }

        //以视频按钮之后为起始点，依次向右移动
        animIndex = 0;
        // Items after the gap, or the whole list when nothing was removed, get indices that grow
        // as the sweep moves right. The ads button comes after them.
        while (nodeAct != null)
        {
            nodeAct.Value.MoveContent(animIndex);
            nodeAct = nodeAct.Next;
            animIndex++;
        }

        if (_adsButton.gameObject.activeSelf)
        {
            _adsButton.MoveContent(animIndex);
        }


        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        List<string> activeTemps = user.GetTasks(TaskStatus.Active, TaskStatus.Build);
        // When no tasks are left, the coming-soon panel slides in from 3000 units to the right.
        if (activeTemps.Count == 0 && !itemClicked)
        {
            commingsoon.gameObject.SetActive(true);
            float distance = 3000;
            _commingSoonCurveIn.target.localPosition = Vector3.right * distance;
            _commingSoonCurveIn.isExecute = true;
        }
    }
    /// <summary>
    /// An empty key, or no item with a bound taskItem matching it, leads to a refresh without
    /// removal.
    /// </summary>
    void TaskCompleteKey(string taskKey)
    {
        if (string.IsNullOrEmpty(taskKey))
        {
            TaskComplete(null);
            return;
        }
        foreach (var item in allItems)
        {
            if (item.taskItem != null
                && taskKey == item.taskKey)
            {
                TaskComplete(item);
                return;
            }
        }
        TaskComplete(null);
    }

    MapUITaskItem _fadeAwayTask;

    void TaskComplete(MapUITaskItem task)
    {
        if (task == null)
        {
            RefreshViewListWithAnimation(task);
        }
        else
        {
            // Kept so Hide can stop this item's fade actions.
            _fadeAwayTask = task;
            task.FadeAway(() =>
            {
                _fadeAwayTask = null;
                if (_hided)
                {
                    //已经关闭的时候，不做刷新
                }
                else
                {
                    RefreshViewListWithAnimation(task);                    
                }
            });
        }
    }
    public void OnInfoChanged(object changeValue)
    {
        MTDebug.LogError("OnInfoChanged should not be called!");
        if (!itemClicked)
        {
            // The rebuild is deferred and runs in Update once no completion action is in progress.
            _updateView = true;
        }
    }

    private void ClearCurveTemplates()
    {
        foreach (var item in allItems)
        {
            item.StopCurves();
        }
        _commingSoonCurveIn.isExecute = false;
        _commingSoonCurveOut.isExecute = false;
    }


    MapUITaskItem CreateItem()
    {
        // Clones go under the same holder with their transform reset. UpdateItemX later sets their
        // x.
        GameObject newItemGO = Instantiate(_itemPrefab.gameObject);
        newItemGO.transform.SetParent(_itemPrefab.transform.parent);
        newItemGO.transform.localScale = Vector3.one;
        newItemGO.transform.localPosition = Vector3.zero;
        newItemGO.transform.localRotation = Quaternion.Euler(Vector3.zero);

        MapUITaskItem item = newItemGO.GetComponent<MapUITaskItem>();
        item.mapUiTask = this;
        item.flyAnimationTargetWorld = Vector3.zero;
        return item;
    }

    /// <summary>
    /// withAnimation sets the row to its state before the completion. Example: active [A,B,C],
    /// unlocked [B] (not grouped), completed X at UI index 1 gives [A,X,C]; B appears later through
    /// ShowNextActiveItem.
    /// </summary>
    public void UpdateView(bool withAnimation = false)
    {
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        List<string> activeTemps = user.GetTasks(TaskStatus.Active, TaskStatus.Build);
        List<string> newActive = taskLastAndNewState.NewUnlockedTask;

        //先全部都清下，为append后面的时候做铺垫
        if (withAnimation)
        {
            foreach (var t in newActive)
            {
                if (!TaskConfig.Current.IsInGroup(t) || TaskConfig.Current.IsGroupFirst(t))
                {
                    activeTemps.Remove(t);
                }
            }

            if (!String.IsNullOrEmpty(taskLastAndNewState.LastCompleteTask))
            {
                if (!TaskConfig.Current.IsInGroup(taskLastAndNewState.LastCompleteTask)
                || TaskConfig.Current.IsGroupLast(taskLastAndNewState.LastCompleteTask))
                {
                    // An index past the end is clamped to appending.
                    if (taskLastAndNewState.LastCompleteTaskUiIndex > activeTemps.Count)
                    {
                        activeTemps.Insert(activeTemps.Count, taskLastAndNewState.LastCompleteTask);
                    }
                    else
                    {
                        activeTemps.Insert(taskLastAndNewState.LastCompleteTaskUiIndex, taskLastAndNewState.LastCompleteTask);
                    }

                    // UI index 0 moves the prefab instance to second place in the pool, and a
                    // positive index moves it to the front.
                    if (taskLastAndNewState.LastCompleteTaskUiIndex == 0)
                    {
                        allItems.Remove(_itemPrefab);
                        allItems.AddAfter(allItems.First, _itemPrefab);
                    }
                    else if (taskLastAndNewState.LastCompleteTaskUiIndex > 0)
                    {
                        allItems.Remove(_itemPrefab);
                        allItems.AddFirst(_itemPrefab);
                    }
                }
            }
        }

        UpdateHolderSize(activeTemps.Count);

        lastActiveItem = null;
        int i = 0;
        for (; i < activeTemps.Count; i++)
        {
            MapUITaskItem newItem = null;
            // The pool grows only when every existing node is already in use.
            if (lastActiveItem == allItems.Last)
            {
                newItem = CreateItem();
                allItems.AddLast(newItem);
                lastActiveItem = allItems.Last;
            }
            else
            {
                if (lastActiveItem == null)
                {
                    lastActiveItem = allItems.First;
                }
                else
                {
                    lastActiveItem = lastActiveItem.Next;
                }
                lastActiveItem.Value.gameObject.SetActive(true);
            }
            lastActiveItem.Value.ResetView(activeTemps[i]);
            UpdateItemX(lastActiveItem.Value.GetComponent<RectTransform>(), i);
        }

        // After the loop, i equals the task count, so the video slot follows the last item.
        UpdateItemX(_itemVideoAds.GetComponent<RectTransform>(), i);

        var tmpNode = lastActiveItem == null ? allItems.First : lastActiveItem.Next;
        while (tmpNode != null)
        {
            tmpNode.Value.gameObject.SetActive(false);
            tmpNode = tmpNode.Next;
        }

        // Coming soon shows only when there are no active tasks and no pending unlocks, because
        // unlocks will fill the row during the animation.
        commingsoon.gameObject.SetActive(activeTemps.Count == 0 && newActive.Count == 0);
        _updateView = false;
    }

    private void UpdateHolderSize(int itemsCount)
    {
        if (_itemVideoAds.activeSelf)
        {
            itemsCount++;
        }
        // Example: width 300 with 6 tasks plus the ads slot gives 2100. That is 180 over 1920, so
        // the holder shifts 90, or -90 during the ads tutorial. At 1920 or less the position is
        // left unchanged.
        float size = _itemWidth * itemsCount;
        _itemsHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);

        if (size > 1920)
        {
            //播放教程时，heholder的中心点会变，但需要item中心点总是在1920*1080的中心，所以要做位移
            if (_isPlayingAdsTuto)
            {
                _itemsHolder.anchoredPosition = new Vector2(-(size - 1920) * 0.5f, _itemsHolder.anchoredPosition.y);
            }
            else
            {
                _itemsHolder.anchoredPosition = new Vector2((size - 1920) * 0.5f, _itemsHolder.anchoredPosition.y);
            }
        }
    }

    public void UpdateHolderSize()
    {
        // Counts nodes from First through lastActiveItem inclusive, or 0 when the row is empty.
        int itemsCount = 0;
        if (lastActiveItem != null)
        {
            var item = allItems.First;
            do
            {
                itemsCount++;
                if (item.Value == lastActiveItem.Value)
                {
                    break;
                }

                item = item.Next;
            } while (item != null);
        }
        UpdateHolderSize(itemsCount);
    }

    private void UpdateItemX(RectTransform itemTrans, int index)
    {
        Vector2 anchPos = itemTrans.anchoredPosition;
        // Centers slot 0 half an item in from the holder's left edge. Example: holder 600, width
        // 200 gives -200, 4 and 208 for indices 0 to 2.
        anchPos.x = (-_itemsHolder.rect.width * 0.5f + _itemWidth * 0.5f + index * (_itemWidth + ITEM_GAP));
        itemTrans.anchoredPosition = anchPos;
    }

    public void OnRewardBoxAdsButtonHide()
    {
        // Hiding the slot first makes UpdateView and UpdateHolderSize leave it out of the row
        // width.
        _itemVideoAds.SetActive(false);
        UpdateView();
    }
}
