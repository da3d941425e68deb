using UnityEngine;

/// <summary>
/// 列表Item的基类
/// </summary>
public abstract class LoopListItemBase : MonoBehaviour
{
    /// <summary>
    /// 比对传入的数据和Item上已有的数据
    /// </summary>
    public abstract bool ItemWithData(object data);

    /// <summary>
    /// 清除Item上的数据
    /// </summary>
    public abstract void Clear();
}
