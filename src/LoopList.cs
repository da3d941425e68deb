/*
 * Keeps active GameObjects only for the items of a ScrollRect that overlap the viewport, plus one
 * group of margin on each side. Init collects template and pooled children, precomputes every
 * item's size and center position, sizes and positions the content, then spawns the visible range.
 * Afterwards Update reruns UpdateVisibleItems whenever the content moves along the scroll axis.
 * SpawnItemObj and DespawnItemObj move objects between the by-index live table and the by-name
 * pool, and the helper fills each object through OnItemIndexChanged. Positions are item centers
 * relative to the content's center, and horizontal is checked before vertical everywhere.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The component disables itself in Clear and re-enables in Init, so Update only runs between a
/// successful Init and the next Clear.
/// </summary>
public class LoopList : MonoBehaviour {


    [SerializeField]
    private AlignType _alignType = AlignType.AlignCenter;
    [SerializeField]
    private float _cellSpace = 0;
    [SerializeField]
    private float _groupSpace = 0;
    [SerializeField]
    private ScrollRect _scrollRect;

    /// <summary>
    /// Number of cells laid side by side across the scroll axis in one group; groups are stacked
    /// along the scroll axis. Values below 1 are raised to 1 before layout.
    /// </summary>
    [SerializeField]
    private int _groupCellCount = 1;

    /// <summary>
    /// Set after the first FindTempletes call so later Init calls do not treat spawned instances
    /// (also content children) as new templates.
    /// </summary>
    bool _collectedTemplete;
    [SerializeField]
    private AnimationCurve _autoScrollAnimCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 1, 1), new Keyframe(1, 1, 1, 1));
    /// <summary>
    /// Template objects keyed by GameObject name; GetItemSize and SpawnItemObj look them up with
    /// the name the helper returns for an index.
    /// </summary>
    Dictionary<string, GameObject> _itemTempleteDict = new Dictionary<string, GameObject>();
    Dictionary<int, GameObject> _spawnedItemObjDict = new Dictionary<int, GameObject>();
    /// <summary>
    /// Returns the live table of spawned objects itself, so callers see it change as items scroll
    /// in and out.
    /// </summary>
    public Dictionary<int, GameObject> allItemsDict
    {
        get
        {
            return _spawnedItemObjDict;
        }
    }
    /// <summary>
    /// Inactive objects ready for reuse, keyed by GameObject name; SpawnItemObj pops from the end
    /// of a list and DespawnItemObj appends.
    /// </summary>
    Dictionary<string, List<GameObject>> _despawnedItemsDict = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Size and center position per item index, filled for every index 0.._totalCount-1 by
    /// PreCalcAllItemPos and emptied by Clear.
    /// </summary>
    Dictionary<int, Vector2> _itemSizeDict = new Dictionary<int, Vector2>();
    Dictionary<int, Vector2> _itemPosDict = new Dictionary<int, Vector2>();

    int _totalCount;
    ILoopListHelper _loopListHelper;
    bool _inited;
    Dictionary<int, int> _itemGroupDict = new Dictionary<int, int>();
    /// <summary>
    /// Content anchoredPosition at the last visibility refresh; Update compares it on the scroll
    /// axis only.
    /// </summary>
    Vector3 _lastContentPos;
    /// <summary>
    /// Scratch list shared by UpdateVisibleItems and Clear to collect keys before despawning,
    /// because the dictionary cannot be modified while it is being enumerated.
    /// </summary>
    List<int> _tempList = new List<int>();
    private void FindTempletes()
    {
        // Only the first call collects templates; each is deactivated so it is not shown as a list
        // item.
        if (_collectedTemplete)
        {
            return;
        }
        _collectedTemplete = true;
        var childCount = _scrollRect.content.childCount;
        for(int i = 0; i < childCount; i++)
        {
            var templete = _scrollRect.content.GetChild(i).gameObject;
            var name = templete.name;
            _itemTempleteDict[name] = templete;
            templete.SetActive(false);
        }
    }

    private void FindPresetItems()
    {
        // The pool is rebuilt from every current child of content. That includes the templates
        // themselves and any earlier instances, so SpawnItemObj may hand out a template object
        // before instantiating a copy.
        _despawnedItemsDict.Clear();
        var childCount = _scrollRect.content.childCount;
        for (int i = 0; i < childCount; i++)
        {
            var child = _scrollRect.content.GetChild(i).gameObject;
            child.SetActive(false);
            var name = child.name;
            List<GameObject> despawnedItems = null;
            if(!_despawnedItemsDict.TryGetValue(name, out despawnedItems))
            {
                despawnedItems = new List<GameObject>();
                _despawnedItemsDict[name] = despawnedItems;
            }
            despawnedItems.Add(child);
        }
    }

    private void ResetContentAnchorAndPivot()
    {
        // Anchors are at the parent's center, so anchoredPosition measures the content's offset
        // from the viewport center. GetVisibleRange, GetContentPosRange and FocusOnItem all rely
        // on this.
        _scrollRect.content.anchorMin = new Vector2(0.5f, 0.5f);
        _scrollRect.content.anchorMax = new Vector2(0.5f, 0.5f);
        if(_alignType == AlignType.AlignCenter)
        {
            _scrollRect.content.pivot = new Vector2(0.5f, 0.5f);
        }
        else if(_alignType == AlignType.AlignToMin)
        {
            _scrollRect.content.pivot = _scrollRect.horizontal? new Vector2(0, 0.5f): new Vector2(0.5f, 1f);
        }
        else if(_alignType == AlignType.AlignToMax)
        {
            _scrollRect.content.pivot = _scrollRect.horizontal ? new Vector2(1f, 0.5f) : new Vector2(0.5f, 0f);
        }
    }

    /// <summary>
    /// 设置content尺寸
    /// </summary>
    private void SetContentSize()
    {
        if (_scrollRect.horizontal)
        {
            // The length along the scroll axis is the span from the first item's leading edge to
            // the last item's trailing edge; the cross axis is left as it is.
            _scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GetTotalContentSize());
        }
        else
        {
            _scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, GetTotalContentSize());
        }
    }
    /// <summary>
    /// 预计算item信息(尺寸及位置信息)
    /// </summary>
    private void PreCalcAllItemInfos()
    {
        PreCalcAllItemPos();
    }

    /// <summary>
    ///预计算每个item的位置 
    /// </summary>
    void PreCalcAllItemPos()
    {
        // Sizes are recomputed first because every position below is built from them.
        _itemPosDict.Clear();
        _itemSizeDict.Clear();
        PreCalcAllItemSize();
        _groupCellCount = Mathf.Max(1, _groupCellCount);
        // Example: 7 items with 3 per group gives CeilToInt(2.33) = 3 groups, the last one holding
        // a single item.
        var groupCount = Mathf.CeilToInt((float)_totalCount / _groupCellCount);
        //计算每个组的坐标
        Vector2 groupPosOffset = Vector2.zero;
        for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
        {
            Vector2 groupSize = Vector2.zero;
            Vector2 itemPosOffset = Vector2.zero;
            // A group's extent comes from its first item only. Across the scroll axis it is that
            // size times the cell count plus the gaps between cells.
            var groupStartItemSize = _itemSizeDict[groupIndex * _groupCellCount];
            groupSize.x = _scrollRect.horizontal? groupStartItemSize.x : groupStartItemSize.x * _groupCellCount + _cellSpace * (_groupCellCount - 1);
            groupSize.y = _scrollRect.horizontal? groupStartItemSize.y * _groupCellCount + _cellSpace * (_groupCellCount - 1) : groupStartItemSize.y;
            // Half the group's length is added before and after placing its items, so
            // groupPosOffset lands on the group's center and then on the next group's leading
            // edge. Vertical layout grows toward negative y.
            groupPosOffset.x += _scrollRect.horizontal? groupSize.x * 0.5f: 0;
            groupPosOffset.y += _scrollRect.horizontal? 0: -groupSize.y * 0.5f;
            // Cells within a group start at the group's left edge (vertical scroll) or top edge
            // (horizontal scroll) and advance by each cell's size plus _cellSpace.
            itemPosOffset.x = _scrollRect.horizontal? 0 : -groupSize.x * 0.5f;
            itemPosOffset.y = _scrollRect.horizontal ? groupSize.y * 0.5f : 0;
            //计算每个组内item坐标
            for (int itemIndexInGroup = 0; itemIndexInGroup < _groupCellCount; itemIndexInGroup++)
            {
                var itemIndex = groupIndex * _groupCellCount + itemIndexInGroup;
                // The last group may be partly filled, so its missing indices are skipped.
                if (itemIndex >= _totalCount)
                {
                    break;
                }
                var itemSize = _itemSizeDict[itemIndex];
                itemPosOffset.x += _scrollRect.horizontal? 0 :itemSize.x * 0.5f;
                itemPosOffset.y += _scrollRect.horizontal? -itemSize.y * 0.5f: 0;
                _itemPosDict[itemIndex] = itemPosOffset + groupPosOffset;
                itemPosOffset.x += _scrollRect.horizontal? 0 : itemSize.x * 0.5f + _cellSpace;
                itemPosOffset.y += _scrollRect.horizontal? -itemSize.y * 0.5f - _cellSpace : 0;               
            }
            groupPosOffset.x += _scrollRect.horizontal ? groupSize.x * 0.5f + _groupSpace : 0;
            groupPosOffset.y += _scrollRect.horizontal ? 0 : -groupSize.y * 0.5f - _groupSpace;
        }
        //content的size为初始和结束的item的size加上中间距离
        var initItemPos = _itemPosDict[0];
        var initItemSize = _itemSizeDict[0];
        var lastItemPos = _itemPosDict[_totalCount - 1];
        var lastItemSize = _itemSizeDict[_totalCount - 1];
        Vector2 contentSize = Vector2.zero;
        contentSize.x = _scrollRect.horizontal? (lastItemPos.x + lastItemSize.x * 0.5f) - (initItemPos.x - initItemSize.x * 0.5f): 0;
        contentSize.y = _scrollRect.vertical? initItemPos.y + initItemSize.y * 0.5f - (lastItemPos.y - lastItemSize.y * 0.5f): 0;
        for(int i = 0; i < _totalCount; i++)
        {
            // Positions so far start at the origin. Shifting by half the content size centers
            // them. Vertical example with three items of height 100 and _groupSpace 10: centers
            // -50, -160 and -270, content height 320, shifted by +160 to 110, 0 and -110.
            _itemPosDict[i] += _scrollRect.horizontal? -contentSize * 0.5f : contentSize * 0.5f;
        }        
    }

    /// <summary>
    /// 预计算每个item的尺寸
    /// </summary>
    private void PreCalcAllItemSize()
    {
        for (int itemIndex = 0; itemIndex < _totalCount; itemIndex++)
        {
            Vector2 itemSize = GetItemSize(itemIndex);
            _itemSizeDict[itemIndex] = itemSize;
        }
    }
    void Update()
    {
        if(!_inited)
        {
            // Clear disables the component, so this branch runs at most once before Init enables
            // it again.
            Clear();
            return;
        }
        if(IsContentPosChanged())
        {
            UpdateVisibleItems();
            
            _lastContentPos = _scrollRect.content.anchoredPosition;
        }


    }

    private void UpdateVisibleItems()
    {
        int minVisibleIndex = _totalCount - 1;
        int maxVisibleIndex = 0;
        // The out parameters overwrite both initial values. The range is then widened by one group
        // on each side and clamped to valid indices, so neighbours exist before they scroll in.
        GetVisibleItemIndexRange(out minVisibleIndex, out maxVisibleIndex);
        minVisibleIndex = Mathf.Max(0, minVisibleIndex - _groupCellCount);
        maxVisibleIndex = Mathf.Min(_totalCount - 1, maxVisibleIndex + _groupCellCount);
        // With nothing visible GetVisibleItemIndexRange returns min = _totalCount-1 and max = 0.
        // After widening by one group, this test can still pass when the list has few items.
        if (minVisibleIndex <= maxVisibleIndex)
        {
            var itemObjIter = _spawnedItemObjDict.GetEnumerator();
            var tempList = _tempList;
            tempList.Clear();
            while (itemObjIter.MoveNext())
            {
                var itemIndex = itemObjIter.Current.Key;
                if (itemIndex < minVisibleIndex || itemIndex > maxVisibleIndex)
                {
                    tempList.Add(itemIndex);
                }
            }
            for (int i = 0; i < tempList.Count; i++)
            {
                DespawnItemObj(tempList[i]);
            }
            // An index whose name has neither a pooled object nor a template is not spawned, so it
            // is tried again on every later content move.
            for (int index = minVisibleIndex; index <= maxVisibleIndex; index++)
            {
                if (!_spawnedItemObjDict.ContainsKey(index))
                {
                    SpawnItemObj(index);
                }
            }
        }       
    }

    void SpawnItemObj(int index)
    {
        GameObject itemObj = null;
        string itemName = _loopListHelper.GetItemName(index);
        List<GameObject> despawnedItems = null;
        _despawnedItemsDict.TryGetValue(itemName, out despawnedItems);
        if (despawnedItems != null && despawnedItems.Count > 0)
        {
            // Reuses the most recently despawned object of the same name.
            itemObj = despawnedItems[despawnedItems.Count - 1];
            despawnedItems.RemoveAt(despawnedItems.Count - 1);
        }
        else
        {
            GameObject templeteObj = null;
            if (_itemTempleteDict.TryGetValue(itemName, out templeteObj))
            {
                // The clone is parented to content without keeping its world position. It is
                // renamed to the bare item name so DespawnItemObj files it back under the same
                // pool key.
                itemObj = Instantiate(templeteObj, _scrollRect.content, false);
                itemObj.name = itemName;
            }
        }

        if (itemObj != null)
        {
            _spawnedItemObjDict[index] = itemObj;

            itemObj.SetActive(true);
            //item的位置这个时候还没设置
            Vector2 itemPos = Vector2.zero;
            // Positions exist only after PreCalcAllItemPos; before that the object keeps whatever
            // local position it had.
            if (_itemPosDict.TryGetValue(index, out itemPos))
            {                
                itemObj.transform.localPosition = itemPos;
            }

            // The helper receives the index so it can bind data; the object's LoopListItemBase
            // component is looked up on every spawn.
            _loopListHelper.OnItemIndexChanged(itemObj.GetComponent<LoopListItemBase>(), index);
        }
    }

    void DespawnItemObj(int index)
    {        
        GameObject itemObj = null;
        // Returns without effect for an index that is not spawned, so despawning twice is
        // harmless.
        if(!_spawnedItemObjDict.TryGetValue(index, out itemObj))
        {
            return;
        }
        _spawnedItemObjDict.Remove(index);
        var item = itemObj.GetComponent<LoopListItemBase>();
        if(item != null)
        {
            // The item gets a chance to release its data before the object is pooled under its
            // current name.
            item.Clear();
        }
        itemObj.SetActive(false);
        var itemName = itemObj.name;
        List<GameObject> itemsCache = null;
        if(_despawnedItemsDict.TryGetValue(itemName, out itemsCache))
        {
            itemsCache.Add(itemObj);
        }
        else
        {
            itemsCache = new List<GameObject>();
            itemsCache.Add(itemObj);
            _despawnedItemsDict[itemName] = itemsCache;
        }
    }

    bool IsContentPosChanged()
    {
        if (_scrollRect.horizontal)
        {
            // Exact float comparison on the scroll axis only; any change, however small, triggers
            // a visibility refresh.
            return _scrollRect.content.anchoredPosition.x != _lastContentPos.x;
        }
        else
        {
            return _scrollRect.content.anchoredPosition.y != _lastContentPos.y;
        }
    }

    public void Init(ILoopListHelper loopListHelper, int totalCount, int centralizeOnIndex = 0, AlignType alignType = AlignType.AlignCenter, bool clamped = true)
    {        
        // A null helper or zero count leaves the list untouched, neither cleared nor re-laid out.
        if(loopListHelper == null || totalCount == 0)
        {
            return;
        }
        if (_scrollRect == null)
        {
            _scrollRect = GetComponentInParent<ScrollRect>();
        }
        if (_scrollRect == null)
        {
            MTDebug.LogError("#LoopList# can't find scrollrect for looplist");
            return;
        }

        _totalCount = totalCount;
        _loopListHelper = loopListHelper;
        _groupCellCount = Mathf.Max(1, _groupCellCount);

        // Order matters: Clear returns spawned objects and resets the content, the pools are
        // rebuilt from children, and the pivot is set. Only then are positions computed, the
        // content sized, focused and populated, with sizes needed before the content size and the
        // content size needed for clamping in FocusOnItem.
        Clear();
        FindTempletes();
        FindPresetItems();
        ResetContentAnchorAndPivot();
        PreCalcAllItemInfos();
        SetContentSize();

        FocusOnItem(centralizeOnIndex, alignType, 0, clamped);
        UpdateVisibleItems();
        _inited = true;

        this.enabled = true;
        // Recorded after the first fill so Update does not refresh again until the user scrolls.
        _lastContentPos = _scrollRect.content.anchoredPosition;
    }

    public void FocusOnItem(int itemIndex, AlignType alignType, float scrollDuration = 0f, bool clamped = true)
    {
        Vector2 itemPos = Vector2.zero;
        // Indices outside the precomputed table are ignored.
        if (_itemPosDict.TryGetValue(itemIndex, out itemPos))
        {
            _scrollRect.StopMovement();
            // Negating the item's center moves it to the viewport center, because the content is
            // anchored at the viewport center.
            float targetPos = _scrollRect.horizontal? (-itemPos.x) : (-itemPos.y);
            float viewportSideSize = _scrollRect.horizontal? _scrollRect.viewport.rect.width: _scrollRect.viewport.rect.height;
            float cellSize = _scrollRect.horizontal? _itemSizeDict[itemIndex].x : _itemSizeDict[itemIndex].y;
            if (alignType == AlignType.AlignToMin)
            {
                // Shifts by half the free space so the item's left or top edge meets the viewport
                // edge. Horizontal example: item x = 200, viewport 400, cell 100 gives -200 - 150
                // = -350, putting the item's left edge at -200, the viewport's left edge.
                targetPos += _scrollRect.horizontal? -(viewportSideSize- cellSize)*0.5f : (viewportSideSize - cellSize) * 0.5f;
            }
            else if (alignType == AlignType.AlignToMax)
            {
                targetPos += _scrollRect.horizontal? (viewportSideSize - cellSize) * 0.5f: -(viewportSideSize - cellSize) * 0.5f;
            }

            if (clamped)
            {
                float minPos = 0f;
                float maxPos = 0f;
                GetContentPosRange(out minPos, out maxPos);
                // Keeps the content from scrolling past its ends; see GetContentPosRange.
                targetPos = Mathf.Clamp(targetPos, minPos, maxPos);
            }
            Vector3 finalPos = _scrollRect.content.anchoredPosition;
            finalPos.x = _scrollRect.horizontal? targetPos : finalPos.x;
            finalPos.y = _scrollRect.vertical? targetPos : finalPos.y;
            // The position is assigned only when scrollDuration is zero or negative.
            if (scrollDuration <= 0)
            {
                _scrollRect.content.anchoredPosition = finalPos;
            }
        }
    }

    public void RefreshListData()
    {
        // Rebinds every spawned object to its current index without recomputing sizes or
        // positions.
        var itemObjIter = _spawnedItemObjDict.GetEnumerator();
        while (itemObjIter.MoveNext())
        {
            _loopListHelper.OnItemIndexChanged(itemObjIter.Current.Value.GetComponent<LoopListItemBase>(), itemObjIter.Current.Key);            
        }
    }

    public void RefreshItemData(int index)
    {
        // Does nothing for an index that is not currently spawned.
        var itemObj = GetItemAtIndex(index);
        if(itemObj != null)
        {
            _loopListHelper.OnItemIndexChanged(itemObj.GetComponent<LoopListItemBase>(), index);
        }
    }

    private float GetTotalContentSize()
    {
        return GetRangeItemSize(0, _totalCount - 1);
    }

    private float GetRangeItemSize(int startIndex, int endIndex)
    {
        float ret = 0f;
        if (_totalCount > 0)
        {
            startIndex = Mathf.Max(0, startIndex);
            endIndex = Mathf.Min(endIndex, _totalCount - 1);

            //item坐标是item中心坐标，计算的时候还需要加上item的宽高的一半
            Vector2 itemStartPos = _itemPosDict[startIndex];
            Vector2 itemStartSize = _itemSizeDict[startIndex];
            Vector2 itemEndPos = _itemPosDict[endIndex];
            Vector2 itemEndSize = _itemSizeDict[endIndex];
            if (_scrollRect.horizontal)
            {
                // Measured from the start item's leading edge to the end item's trailing edge.
                // Vertical example: start center 110 and end center -110, both with height 100,
                // gives 160 - (-160) = 320.
                ret = (itemEndPos.x + itemEndSize.x * 0.5f) - (itemStartPos.x - itemStartSize.x * 0.5f);
            }
            else
            {
                ret = (itemStartPos.y + itemStartSize.y * 0.5f) - (itemEndPos.y - itemEndSize.y * 0.5f);
            }
        }

        return Mathf.Abs(ret);
    }

    public GameObject GetItemAtIndex(int index)
    {
        GameObject itemObj = null;
        _spawnedItemObjDict.TryGetValue(index, out itemObj);
        return itemObj;
    }

    public LoopListItemBase GetItemWithData(object data)
    {
        // Returns the first spawned item whose ItemWithData accepts the data; dictionary
        // enumeration order decides which one when several match.
        var itemObjIter = _spawnedItemObjDict.GetEnumerator();
        while (itemObjIter.MoveNext())
        {
            var item = itemObjIter.Current.Value.GetComponent<LoopListItemBase>();
            if(item != null)
            {
                if(item.ItemWithData(data))
                {
                    return item;
                }
            }
        }
        return null;
    }

    public bool IsItemFullVisible(int itemIndex)
    {
        GameObject itemObj = null;
        // Only spawned items can count as fully visible; others return false even if their
        // precomputed position lies in view.
        if (_spawnedItemObjDict.TryGetValue(itemIndex, out itemObj))
        {
            //item坐标是item中心坐标，计算的时候还需要加上item的宽高的一半
            Vector2 itemPos = _itemPosDict[itemIndex];
            Vector2 itemSize = _itemSizeDict[itemIndex];
            float itemMinPos = _scrollRect.horizontal ? itemPos.x - itemSize.x * 0.5f : itemPos.y - itemSize.y * 0.5f;
            float itemMaxPos = _scrollRect.horizontal ? itemPos.x + itemSize.x * 0.5f : itemPos.y + itemSize.y * 0.5f;
            //获取可见范围
            float visibleMinPos = 0f;
            float visibleMaxPos = 0f;
            GetVisibleRange(out visibleMinPos, out visibleMaxPos);
            // Both edges must lie inside the visible range; partly visible items return false.
            return itemMinPos >= visibleMinPos && itemMaxPos <= visibleMaxPos;
        }
        return false;
    }

    void GetVisibleItemIndexRange(out int visibleIndexMin, out int visibleIndexMax)
    {
        //计算所有可见的item的范围
        float visibleMinPos = 0f;
        float visibleMaxPos = 0f;
        GetVisibleRange(out visibleMinPos, out visibleMaxPos);

        visibleIndexMin = _totalCount - 1;
        visibleIndexMax = 0;
        // Every item, the last one included, is tested against the visible range.
        for (int itemIndex = 0; itemIndex < _totalCount; itemIndex++)
        {
            //item坐标是item中心坐标，计算的时候还需要加上item的宽高的一半
            Vector3 itemPos = _itemPosDict[itemIndex];
            Vector2 itemSize = _itemSizeDict[itemIndex];
            float itemMinPos = _scrollRect.horizontal ? itemPos.x - itemSize.x * 0.5f : itemPos.y - itemSize.y * 0.5f;
            float itemMaxPos = _scrollRect.horizontal ? itemPos.x + itemSize.x * 0.5f : itemPos.y + itemSize.y * 0.5f;
            // The ranges overlap as soon as any part of the item is inside the visible window.
            if (itemMaxPos >= visibleMinPos && itemMinPos <= visibleMaxPos)//不完全在可见范围内也算可见
            {
                //更新获取的index范围
                if (itemIndex < visibleIndexMin)
                {
                    visibleIndexMin = itemIndex;
                }
                if (itemIndex > visibleIndexMax)
                {
                    visibleIndexMax = itemIndex;
                }
            }
        }
    }

    void GetVisibleRange(out float visiblePosMin, out float visiblePosMax)
    {
        if (_scrollRect.horizontal)
        {
            float viewportWidth = _scrollRect.viewport.rect.width;
            float contentWidth = _scrollRect.content.rect.width;
            Vector3 contentPos = _scrollRect.content.anchoredPosition;
            // The viewport's low edge in content coordinates is clamped so the window never
            // extends past either content end. Example: viewport 400, content 1000, contentPos 100
            // gives min -300 and max 100.
            visiblePosMin = -viewportWidth * 0.5f - contentPos.x;
            visiblePosMin = Mathf.Max(visiblePosMin, -contentWidth * 0.5f);
            visiblePosMin = Mathf.Min(visiblePosMin, contentWidth * 0.5f - viewportWidth);
            visiblePosMax = visiblePosMin + viewportWidth;
        }
        else
        {
            float viewportHeight = _scrollRect.viewport.rect.height;
            float contentHeight = _scrollRect.content.rect.height;
            Vector3 contentPos = _scrollRect.content.anchoredPosition;
            visiblePosMin = -viewportHeight * 0.5f - contentPos.y;
            visiblePosMin = Mathf.Max(visiblePosMin, -contentHeight * 0.5f);
            visiblePosMin = Mathf.Min(visiblePosMin, contentHeight * 0.5f - viewportHeight);
            visiblePosMax = visiblePosMin + viewportHeight;
        }
    }

    void GetContentPosRange(out float posMin, out float posMax)
    {
        // Both limits stay 0 when the content fits in the viewport, which pins a short list at the
        // centered position.
        posMin = posMax = 0;
        if (_scrollRect.horizontal)
        {
            //当宽度不够一页时,content的范围初始化为0
            if (_scrollRect.content.rect.width > _scrollRect.viewport.rect.width)
            {
                // Example: content 1000 and viewport 400 allow offsets from -300 to 300.
                posMax = (_scrollRect.content.rect.width - _scrollRect.viewport.rect.width) * 0.5f;
                posMin = -posMax;
            }
        }
        else
        {
            if(_scrollRect.content.rect.height > _scrollRect.viewport.rect.height)
            {
                posMax = (_scrollRect.content.rect.height - _scrollRect.viewport.rect.height) * 0.5f;
                posMin = -posMax;
            }
        }
    }

    Vector2 GetItemSize(int index)
    {
        var itemName = _loopListHelper.GetItemName(index);
        // An empty name or a name with no template yields a zero size, which gives that item zero
        // length in the layout.
        if(!string.IsNullOrEmpty(itemName))
        {
            GameObject templeteObj = null;
            if (_itemTempleteDict.TryGetValue(itemName, out templeteObj))
            {
                var rectSixe = (templeteObj.transform as RectTransform).rect;
                return new Vector2(rectSixe.width,rectSixe.height);
            }
        }
        return Vector2.zero;
    }


    public void Clear()
    {
        this.enabled = false;
        _inited = false;
        // Position and size tables are emptied, so FocusOnItem, IsItemFullVisible and visibility
        // queries find no item until Init runs again.
        _itemPosDict.Clear();
        _itemSizeDict.Clear();
        _lastContentPos = Vector3.zero;
        _scrollRect.content.anchoredPosition = Vector3.zero;
        if (_scrollRect.horizontal)
        {
            _scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
        }
        else
        {
            _scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }
        _tempList.Clear();
        // Keys are copied first because DespawnItemObj removes entries from the dictionary being
        // enumerated.
        var itemObjIter = _spawnedItemObjDict.GetEnumerator();
        while (itemObjIter.MoveNext())
        {
            _tempList.Add(itemObjIter.Current.Key);
        }
        for(int i = 0; i < _tempList.Count; i++)
        {
            DespawnItemObj(_tempList[i]);
        }
        _tempList.Clear();
    }
}
