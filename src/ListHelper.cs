/*
 * Four item helpers, one per example layout, choose a prefab name for each index and bind list
 * data to a created item. The two list helpers alternate names by index parity, and the two grid
 * helpers always return one name. All four bind the same way: they pass dataList[itemIndex] to the
 * item when it is a LoopListItemExample.
 */
using UnityEngine;
using System.Collections.Generic;

public class HorizonListExampleHelper : IExampleHelper
{
    public string GetItemName(int itemIndex)
    {
        // Even indices get item1 and odd ones get item2, so index 4 gives item1 and index 7 gives
        // item2.
        if (itemIndex % 2 == 0)
        {
            return "item1";
        }
        else
        {
            return "item2";
        }
    }

    public void OnItemIndexChanged(LoopListItemBase item, int itemIndex, List<int> dataList)
    {
        // Items of any other type are skipped, and itemIndex must lie within dataList or the
        // lookup throws.
        var itemTemp = item as LoopListItemExample;
        if (itemTemp != null)
        {
            itemTemp.BindData(dataList[itemIndex]);
        }
    }
}

public class HorizonGridExampleHelper : IExampleHelper
{
    public string GetItemName(int itemIndex)
    {
        return "item1";
    }

    public void OnItemIndexChanged(LoopListItemBase item, int itemIndex, List<int> dataList)
    {
        var itemTemp = item as LoopListItemExample;
        if (itemTemp != null)
        {
            itemTemp.BindData(dataList[itemIndex]);
        }
    }
}

public class VerticalListExampleHelper : IExampleHelper
{
    public string GetItemName(int itemIndex)
    {
        if (itemIndex % 2 == 0)
        {
            return "item1";
        }
        else
        {
            return "item2";
        }
    }

    public void OnItemIndexChanged(LoopListItemBase item, int itemIndex, List<int> dataList)
    {
        var itemTemp = item as LoopListItemExample;
        if (itemTemp != null)
        {
            itemTemp.BindData(dataList[itemIndex]);
        }
    }
}

public class VerticalGridExampleHelper : IExampleHelper
{
    public string GetItemName(int itemIndex)
    {
        return "item1";
    }

    public void OnItemIndexChanged(LoopListItemBase item, int itemIndex, List<int> dataList)
    {
        var itemTemp = item as LoopListItemExample;
        if (itemTemp != null)
        {
            itemTemp.BindData(dataList[itemIndex]);
        }
    }
}
