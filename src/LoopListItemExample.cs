using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 继承自LoopListItemBase的列表Item，脚本必须挂载到GameObjec上
/// </summary>
public class LoopListItemExample : LoopListItemBase
{
    public Text text;
    
    private int _value;

    /// <summary>
    /// 数据绑定示例，将数据绑定到Item上，可自行定义
    /// </summary>
    /// <param name="value">要绑定的数值</param>
    public void BindData(int value)
    {
        _value = value;
        text.text = value.ToString();
    }

    /// <summary>
    /// 接口函数，需要返回自定义数据和Item上已有数据的比对
    /// </summary>
    /// <param name="data">用来比对的数据</param>
    /// <returns>数据是否与Item上的数据相同</returns>
    public override bool ItemWithData(object data)
    {
        // A null argument compares unequal; a non-null argument must be a boxed int, or the cast
        // throws InvalidCastException.
        return data != null && _value == (int)data;
    }

    /// <summary>
    /// 接口函数，清除Item上绑定的数据
    /// </summary>
    public override void Clear()
    {
        // -1 marks the item as holding no value; the example data starts at 100, so no entry
        // equals it.
        _value = -1;
    }
}
