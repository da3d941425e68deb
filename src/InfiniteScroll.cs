using System;
using UnityEngine;

/// <summary>
/// A list that shows a long run of rows with the few row objects under content: the rows shown
/// start at a first index, and FillItem is asked to fill each row object with its index's data.
/// </summary>
public class InfiniteScroll : MonoBehaviour
{
    public RectTransform content;

    public event Action<int, GameObject> FillItem;

    private int _count;
    private int _first;

    private Transform Content
    {
        get { return content != null ? content : transform; }
    }

    /// <summary>
    /// A list of count rows shown from startIndex on (kept where it was when not given).
    /// </summary>
    public void InitData(int count, int startIndex = -1)
    {
        _count = Math.Max(0, count);
        if (startIndex >= 0)
        {
            _first = startIndex;
        }
        Refill();
    }

    /// <summary>
    /// Scrolls so that the row of index stands in the middle of the shown rows.
    /// </summary>
    public void CenterIndex(int index)
    {
        _first = index - Content.childCount / 2;
        Refill();
    }

    private void Refill()
    {
        int shown = Content.childCount;
        _first = Math.Max(0, Math.Min(_first, _count - shown));
        for (int i = 0; i < shown; i++)
        {
            GameObject row = Content.GetChild(i).gameObject;
            int index = _first + i;
            bool used = index < _count;
            row.SetActive(used);
            if (used && FillItem != null)
            {
                FillItem(index, row);
            }
        }
    }
}
