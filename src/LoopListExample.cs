/*
 * Runs a LoopList demo by acting as the list's helper and forwarding its name and binding
 * callbacks to one of four per-layout helpers, chosen by exampleType. It also owns the integer
 * data those helpers bind. Its test methods refill the data with a random count, initialise the
 * list over it, jump to random items, clear the list, or change values and refresh. _dataList is
 * passed by reference to the helpers, and the count handed to Init is read after CreateTestData
 * refills it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// LoopList的监听器，用来创建列表Item（包括动态创建，从对象池获取），并绑定数据
/// </summary>
public class LoopListExample : MonoBehaviour, ILoopListHelper
{
    public LoopListExampleType exampleType;//循环列表类型，作用于Example代码，并不影响LoopList

    public LoopList list;

    private List<int> _dataList = new List<int>();
    //动态列表另有一种处理方式，详见ListHelper.cs
    private Dictionary<int, IExampleHelper> _listHelperDict = new Dictionary<int, IExampleHelper>()
    {
        {(int)LoopListExampleType.HorizonList,  new HorizonListExampleHelper()},
        {(int)LoopListExampleType.HorizonGrid,  new HorizonGridExampleHelper()},
        {(int)LoopListExampleType.VerticalList,  new VerticalListExampleHelper()},
        {(int)LoopListExampleType.VerticalGrid,  new VerticalGridExampleHelper()},
    };

    /// <summary>
    /// LoopList回调，根据索引返回列表Item的名称（为加载Item预制用）
    /// </summary>
    /// <param name="itemIndex">列表Item索引</param>
    /// <returns>该Item的名称，多个Item可以重名，使用预制的副本</returns>
    public string GetItemName(int itemIndex)
    {
        // Keys are enum values cast to int, so an exampleType with no entry makes this lookup
        // throw.
        return _listHelperDict[(int)exampleType].GetItemName(itemIndex);
    }

    /// <summary>
    /// LoopList回调，根据Item和Item的索引值会的需要绑定的数据，进行数据绑定
    /// </summary>
    /// <param name="item">列表Item</param>
    /// <param name="itemIndex">列表Item的索引</param>
    public void OnItemIndexChanged(LoopListItemBase item, int itemIndex)
    {
        _listHelperDict[(int)exampleType].OnItemIndexChanged(item, itemIndex, _dataList);
    }

    /// <summary>
    /// 演示从id=0处创建LoopList，并按Align.CENTER对齐
    /// </summary>
    public void TestCreateList()
    {
        CreateTestData();
        list.Init(this, _dataList.Count, 0, AlignType.AlignCenter, true);
    }

    //===========对列表进行操作，也可在Itme上写脚本对LoopList进行操作============
    //跳转至指定Item，注意当该Item不在可视范围内时，跳转过程会有缓动效果
    public void TestFocusOnItemWithAlignToMax()
    {
        // The integer Random.Range excludes its upper bound, so the index stays within 0 to Count
        // - 1.
        int itemIndex = Random.Range(0, _dataList.Count);
        list.FocusOnItem(itemIndex, AlignType.AlignToMax, 0, true);
    }

    public void TestFocusOnItemWithAlignToMin()
    {
        int itemIndex = Random.Range(0, _dataList.Count);
        list.FocusOnItem(itemIndex, AlignType.AlignToMin, 0, true);
    }

    public void TestFocusOnItemWithAlignCenter()
    {
        int itemIndex = Random.Range(0, _dataList.Count);
        list.FocusOnItem(itemIndex, AlignType.AlignCenter, 0, true);
    }

    public void TestClearList()
    {
        list.Clear();
    }

    public void TestRefreshListData()
    {
        for (int i = 0; i < _dataList.Count; i++)
        {
            // Each value rises by 100 before the list is asked to refresh; for example, 100
            // becomes 200.
            _dataList[i] += 100;
        }
        list.RefreshListData();
    }

    public void TestRefreshList()
    {
        CreateTestData();
        list.Init(this, _dataList.Count, 0, AlignType.AlignCenter, true);
    }

    private void CreateTestData()
    {
        _dataList.Clear();
        // Count ranges from 1 to 199 because the upper bound is excluded, so the data is never
        // empty. With count 3 the data is 100, 101, 102.
        int count = Random.Range(1, 200);
        for (int i = 0; i < count; i++)
        {
            _dataList.Add(i + 100);
        }
    }
}
