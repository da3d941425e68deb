/*
 * Shows a scrollable rank list that recycles a small set of row objects and draws the own entry as
 * a separate row laid over the list. Show takes the data, sizes the container and scrolls near the
 * own entry; when the previous own index is larger than the current one it locks scrolling and
 * arms a three-stage animation driven from Update. In that animation the own row climbs to its new
 * slot, then rows below that slot slide down one row to open a gap, then the container scrolls to
 * its target offset. Every frame UpdateItemByPos keeps the own row tracking the scroll and, when
 * the top visible row changes, rebinds rows in a window around it and pools the rest. Speeds are
 * units per Update call and shrink by a fixed ratio near the end of each stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActivityMagicRankList : MonoBehaviour
{
    public RectTransform ListItemContainer;
    public ScrollRect scrollRect;
    /// <summary>
    /// Multiplier applied to the current speed on each braking Update, floored at minSpeed; with
    /// 0.92 a speed of 18 becomes about 16.6 on the next call.
    /// </summary>
    public float moveSpeedDownDelta = 0.92f;
    public float minSpeed = 1.5f;
    /// <summary>
    /// Cap reapplied once braking starts, since the start speed can exceed it for long climbs.
    /// </summary>
    public float maxSpeed = 18f;
    /// <summary>
    /// A quarter of this height is the distance at which stages start braking and the threshold
    /// that picks the start speed in Show.
    /// </summary>
    public float viewportHeight;
    [HideInInspector]
    public bool isAlreadyPlayAnimEnd;

    public ItemUIBase rankItemTemplete;
    public ItemUIBase selfRankItem;
    public int rankItemHeight;
    public int rankItemsPerPage;
    /// <summary>
    /// Bounds on the own row's anchored y so it stays pinned at an edge while its slot is scrolled
    /// out of view.
    /// </summary>
    public float minSelfItemY;
    public float maxSelfItemY;

    /// <summary>
    /// Speed each stage restarts from, chosen once in Show.
    /// </summary>
    private float _startMoveSpeed;
    private float _curMoveSpeed;
    private float _lastSelfRankItemPosY;
    private int _selfIndexInList;
    private bool _isSelfRankPromoted;
    private bool _isSelfRankItemMoving;
    private Vector2 _rankPromotAnimTarPos = Vector2.zero;
    private Vector2 _rankPromotAnimCurPos = Vector2.zero;
    private Vector2 _rankPromotAnimSelfItemTarPos = Vector2.zero;
    /// <summary>
    /// How far rows below the new own slot have been pushed down in stage two; it stops at
    /// rankItemHeight.
    /// </summary>
    private float _itemsMovDistBehindSelfItem;

    private List<ItemDataBase> _rankList;
    private ItemDataBase _selfRankData;
    private int _selfLastShowIndex = -1;
    private RectTransform _selfRankItemRectTrans;

    /// <summary>
    /// Active row objects keyed by list position; rows leaving the visible window go to the pool,
    /// which is drained before any new clone is made.
    /// </summary>
    private Dictionary<int, ItemUIBase> _listItemUIDic = new Dictionary<int, ItemUIBase>();
    private Queue<ItemUIBase> _listItemUIPool = new Queue<ItemUIBase>();
    /// <summary>
    /// Top row index at the last refresh; a refresh runs again only when it changes or is forced.
    /// </summary>
    private int _lastCenterIndex = -1;

    public abstract class ItemUIBase : MonoBehaviour
    {
        public abstract void SetData(ItemDataBase data);
        public abstract ItemDataBase GetData();
    }

    public abstract class ItemDataBase
    {
        public abstract bool isSelf { get; }
        public abstract int index { get; }
    }

    private void Awake()
    {
        _selfRankItemRectTrans = selfRankItem.GetComponent<RectTransform>();
        // The template is hidden so only its clones appear in the list.
        rankItemTemplete.gameObject.SetActive(false);
        _lastSelfRankItemPosY = _selfRankItemRectTrans.anchoredPosition.y;
    }

    private void Update()
    {
        // Nothing runs until Show has supplied a list that contains an own entry.
        if (_rankList == null || _selfRankData == null)
            return;

        if (_isSelfRankPromoted)
        {
            // Stage one: the own row climbs toward its target y while the container stays still.
            if (_isSelfRankItemMoving && _lastSelfRankItemPosY != _rankPromotAnimSelfItemTarPos.y)
            {
                var pos = _selfRankItemRectTrans.anchoredPosition;

                // Within a quarter viewport of the target the speed is first clamped to maxSpeed,
                // then brakes only if the container already sits at its target or the target is
                // below maxSelfItemY.
                if (_rankPromotAnimSelfItemTarPos.y - pos.y < viewportHeight / 4)
                {
                    if (_curMoveSpeed > maxSpeed) _curMoveSpeed = maxSpeed;
                    if (_rankPromotAnimCurPos.y == _rankPromotAnimTarPos.y || _rankPromotAnimSelfItemTarPos.y < maxSelfItemY)
                        _curMoveSpeed = Mathf.Max(_curMoveSpeed * moveSpeedDownDelta, minSpeed);
                }

                // Min stops the last step from overshooting; y at -40, speed 18 and target -30
                // gives -30.
                _lastSelfRankItemPosY = Mathf.Min(_lastSelfRankItemPosY + _curMoveSpeed, _rankPromotAnimSelfItemTarPos.y);
                pos.y = _lastSelfRankItemPosY;
                _selfRankItemRectTrans.anchoredPosition = pos;

                // Rows below the old slot stay stacked directly under the moving own row.
                foreach (var pair in _listItemUIDic)
                {
                    if (pair.Value.GetData().index > _selfIndexInList)
                    {
                        var tmp = pair.Value.transform.localPosition;
                        tmp.y = _lastSelfRankItemPosY - ListItemContainer.localPosition.y - (pair.Value.GetData().index - _selfIndexInList) * rankItemHeight;
                        pair.Value.transform.localPosition = tmp;
                    }
                }

                // Arrival resets the push distance and speed for stage two.
                if (_lastSelfRankItemPosY == _rankPromotAnimSelfItemTarPos.y)
                {
                    _itemsMovDistBehindSelfItem = 0;
                    _curMoveSpeed = _startMoveSpeed;
                }
            }
            else
            {
                // From here the new index is used, so later placements leave the gap at the new
                // slot.
                _isSelfRankItemMoving = false;
                _selfIndexInList = _selfRankData.index;

                // Stage two: rows below the new slot slide down until the total push is exactly
                // one rankItemHeight.
                if (_itemsMovDistBehindSelfItem < rankItemHeight)
                {
                    if (_rankPromotAnimCurPos.y == _rankPromotAnimTarPos.y)
                    {
                        if (_curMoveSpeed > maxSpeed) _curMoveSpeed = maxSpeed;
                        _curMoveSpeed = Mathf.Max(_curMoveSpeed * moveSpeedDownDelta, minSpeed);
                    }

                    // Height 100 with 90 already pushed and speed 18 gives a last step of 10.
                    float deltaY = Mathf.Min(_curMoveSpeed, rankItemHeight - _itemsMovDistBehindSelfItem);
                    foreach (var pair in _listItemUIDic)
                    {
                        if (pair.Value.GetData().index > _selfRankData.index)
                        {
                            var tmp = pair.Value.transform.localPosition;
                            tmp.y -= deltaY;
                            pair.Value.transform.localPosition = tmp;
                        }
                    }

                    _itemsMovDistBehindSelfItem += deltaY;

                    if (_itemsMovDistBehindSelfItem >= rankItemHeight)
                        _curMoveSpeed = _startMoveSpeed;
                }
                else if (_rankPromotAnimCurPos.y != _rankPromotAnimTarPos.y)
                {
                    if (_rankPromotAnimCurPos.y - _rankPromotAnimTarPos.y < viewportHeight / 4)
                    {
                        if (_curMoveSpeed > maxSpeed) _curMoveSpeed = maxSpeed;
                        _curMoveSpeed = Mathf.Max(_curMoveSpeed * moveSpeedDownDelta, minSpeed);
                    }

                    _rankPromotAnimCurPos.y = Mathf.Max(_rankPromotAnimTarPos.y, _rankPromotAnimCurPos.y - _curMoveSpeed);
                    ListItemContainer.anchoredPosition = _rankPromotAnimCurPos;
                }
                else
                {
                    // Stage end: manual scrolling is restored and the animation is flagged done.
                    _isSelfRankPromoted = false;
                    scrollRect.vertical = true;
                    isAlreadyPlayAnimEnd = true;
                }
            }
        }

        // Runs every frame, animating or not, so the own row follows scrolling and the row window
        // stays current.
        UpdateItemByPos(false);
    }

    /// <summary>
    /// A previous own index larger than the current one means the rank improved and arms the
    /// animation.
    /// </summary>
    public void Show(List<ItemDataBase> rankList, int selfLastShowIndex)
    {
        _rankList = rankList;
        _selfLastShowIndex = selfLastShowIndex;
        // Only the first entry flagged isSelf is taken as the own entry.
        foreach (var tmpData in _rankList)
        {
            if (tmpData.isSelf)
            {
                _selfRankData = tmpData;
                selfRankItem.SetData(_selfRankData);
                break;
            }
        }

        // Without an own entry the list is neither sized nor scrolled.
        if (_selfRankData == null)
        {
            MTDebug.LogError("[ActivityMagicRankList] _selfRankData is null! _rankList's count : " + _rankList.Count);
            return;
        }

        // One rankItemHeight per entry, the own entry included.
        ListItemContainer.sizeDelta = new Vector2(ListItemContainer.sizeDelta.x, _rankList.Count * rankItemHeight);

        if(_selfLastShowIndex > _selfRankData.index)
        {
            _isSelfRankPromoted = true;
            isAlreadyPlayAnimEnd = false;
        }
        else
        {
            _isSelfRankPromoted = false;
            isAlreadyPlayAnimEnd = true;
        }

        if (_isSelfRankPromoted)
        {
            // The list starts at the old rank so the climb is visible, with that row about half a
            // page from the top.
            _selfIndexInList = _selfLastShowIndex;
            ScrollToItem(Mathf.Max(_selfIndexInList - rankItemsPerPage / 2, 0));

            _rankPromotAnimCurPos = ListItemContainer.anchoredPosition;
            _rankPromotAnimTarPos.x = _rankPromotAnimCurPos.x;
            // Target offset puts the new rank half a page down, then is clamped so a full page
            // fits; index 10, 6 per page and height 100 give 700.
            _rankPromotAnimTarPos.y = Mathf.Max((_selfRankData.index - rankItemsPerPage / 2) * rankItemHeight, 0);

            if (_rankPromotAnimTarPos.y + rankItemsPerPage * rankItemHeight > ListItemContainer.sizeDelta.y)
                _rankPromotAnimTarPos.y = ListItemContainer.sizeDelta.y - rankItemsPerPage * rankItemHeight;

            _rankPromotAnimSelfItemTarPos = CalculateSelfItemAnchoredPos(_selfRankData.index);

            if (_rankPromotAnimSelfItemTarPos.y - _selfRankItemRectTrans.anchoredPosition.y > viewportHeight / 4)
            {
                // Long climbs start faster: maxSpeed 18 and a jump of 24 places gives 18*24/8 =
                // 54, never below maxSpeed; short climbs start at about two thirds of maxSpeed.
                _startMoveSpeed = Mathf.Max(maxSpeed * (_selfIndexInList - _selfRankData.index) / 8, maxSpeed);
            }
            else
            {
                _startMoveSpeed = maxSpeed * 0.67f;
            }
            _curMoveSpeed = _startMoveSpeed;
            _isSelfRankItemMoving = true;
            _itemsMovDistBehindSelfItem = 0;

            // Dragging is locked while Update drives the container.
            scrollRect.vertical = false;
        }
        else
        {
            _selfIndexInList = _selfRankData.index;
            ScrollToItem(Mathf.Max(_selfIndexInList - rankItemsPerPage / 2, 0));
            scrollRect.vertical = true;
        }
    }

    private void UpdateItemByPos(bool force)
    {
        // Outside stage one the own row is re-snapped to its slot relative to the current scroll.
        if (!_isSelfRankItemMoving)
        {
            var pos = CalculateSelfItemAnchoredPos(_selfIndexInList);
            if (_lastSelfRankItemPosY != pos.y)
            {
                _selfRankItemRectTrans.anchoredPosition = pos;
                _lastSelfRankItemPosY = pos.y;
            }
        }

        // Integer division gives the top visible row; offset 250 with height 100 gives 2, so rows
        // 1 to 14 are kept.
        int centerIndex = (int)(ListItemContainer.anchoredPosition.y / rankItemHeight);
        if (_lastCenterIndex == centerIndex && !force)
            return;

        _lastCenterIndex = centerIndex;

        int minIndex = centerIndex - 1;
        int maxIndex = centerIndex + 12;

        for (int i = 0, iMax = _rankList.Count; i < iMax; i++)
        {
            // The own entry never gets a pooled row; selfRankItem shows it instead.
            if (!_rankList[i].isSelf)
            {
                if (i >= minIndex && i <= maxIndex)
                {
                    CreateItem(i);
                }
                else
                {
                    DestroyItem(i);
                }
            }
        }
    }

    /// <summary>
    /// Reuses the row already bound to this position, else a pooled one, else a fresh clone
    /// anchored to the container's top centre; each path resets position and data.
    /// </summary>
    private void CreateItem(int index)
    {
        var data = _rankList[index];
        ItemUIBase itemUI = null;
        if (_listItemUIDic.ContainsKey(index))
        {
            itemUI = _listItemUIDic[index];
        }
        else
        {
            if (_listItemUIPool.Count > 0)
            {
                itemUI = _listItemUIPool.Dequeue();
            }
            else
            {
                var itemObj = GameObject.Instantiate(rankItemTemplete.gameObject);
                itemObj.SetActive(true);
                itemObj.transform.SetParent(ListItemContainer, false);

                var itemObjRectTransf = itemObj.GetComponent<RectTransform>();
                itemObjRectTransf.anchorMin = new Vector2(0.5f, 1);
                itemObjRectTransf.anchorMax = new Vector2(0.5f, 1);

                itemUI = itemObj.GetComponent<ItemUIBase>();
            }

            _listItemUIDic.Add(index, itemUI);
        }

        itemUI.transform.localPosition = CalculateNPCItemPos(index);

        itemUI.SetData(data);
    }

    private void DestroyItem(int index)
    {
        if (_listItemUIDic.ContainsKey(index))
        {
            var itemUI = _listItemUIDic[index];
            // Pooled rows stay active and are only shifted 1300 units sideways; CreateItem
            // overwrites the whole position on reuse.
            itemUI.transform.localPosition += new Vector3(1300, 0, 0);
            _listItemUIDic.Remove(index);

            _listItemUIPool.Enqueue(itemUI);
        }
    }

    /// <summary>
    /// Searches from the end for the entry whose data index matches, then offsets by its list
    /// position times rankItemHeight, clamped so a full page fits; 50 rows of 100, 6 per page and
    /// position 47 give 4400. With no match nothing moves.
    /// </summary>
    private void ScrollToItem(int index)
    {
        int posIndex = -1;
        for (int i = _rankList.Count - 1; i >= 0; --i)
        {
            if (_rankList[i].index == index)
            {
                posIndex = i;
                break;
            }
        }

        if (posIndex != -1)
        {
            var pos = new Vector2(0, posIndex * rankItemHeight);
            if (pos.y < 0)
            {
                pos.y = 0;
            }
            else if (pos.y + rankItemsPerPage * rankItemHeight > ListItemContainer.sizeDelta.y)
            {
                pos.y = ListItemContainer.sizeDelta.y - rankItemsPerPage * rankItemHeight;
            }

            ListItemContainer.anchoredPosition = pos;
            // Keeps the ScrollRect's normalized value within 0 to 1 after the direct position
            // change.
            if (scrollRect.verticalNormalizedPosition > 1)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
            else if (scrollRect.verticalNormalizedPosition < 0)
            {
                scrollRect.verticalNormalizedPosition = 0;
            }

            // Forced, because the top row may equal the last one while the rows need rebinding.
            UpdateItemByPos(true);
        }
    }

    /// <summary>
    /// Rows after the own entry's index move up one slot to close its place, and rows after
    /// _selfIndexInList move down one to leave room there; when both indices match the shifts
    /// cancel.
    /// </summary>
    private Vector3 CalculateNPCItemPos(int index)
    {
        float y = -index * rankItemHeight;
        if (index > _selfRankData.index)
            y += rankItemHeight;
        if (index > _selfIndexInList)
            y -= rankItemHeight;

        return new Vector3(0, y, 0);
    }

    private Vector2 CalculateSelfItemAnchoredPos(int index)
    {
        // Slot offset plus the container scroll, clamped to minSelfItemY..maxSelfItemY.
        var pos = (Vector2)(new Vector3(0, -index * rankItemHeight, 0));
        pos.y += ListItemContainer.anchoredPosition.y;
        if (pos.y < minSelfItemY)
            pos.y = minSelfItemY;
        else if (pos.y > maxSelfItemY)
            pos.y = maxSelfItemY;
        return pos;
    }
}
