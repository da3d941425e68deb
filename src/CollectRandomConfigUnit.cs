using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// 配置随机生成的收集类型.
/// </summary>
public class CollectRandomConfigUnit
{
    /// <summary>
    /// 配置随机生成的 类型.
    /// </summary>
    public CollectionType   type;
    /// <summary>
    /// 配置随机生成的 行跨度.
    /// </summary>
    public int              rowSpan;
    /// <summary>
    /// 配置随机生成的 列跨度.
    /// </summary>
    public int              colSpan;
    /// <summary>
    /// 配置随机生成的收集物的 数量权重.
    /// 配置出现时，对应的 （种类+跨度）总数.
    /// </summary>
    public int numInConf;

    /// <summary>
    /// Builds a weighted entry directly; numInConf is the weight among random collectibles.
    /// </summary>
    public CollectRandomConfigUnit(CollectionType type, int rowSpan, int colSpan, int numInConf)
    {
        this.type       = type;
        this.rowSpan    = rowSpan;
        this.colSpan    = colSpan;
        this.numInConf  = numInConf;
    }

    public CollectRandomConfigUnit()
    {
    }

    /// <summary>
    /// Expects a key of the form type_rowSpan_colSpan, e.g. "X_2_1"; fewer than three parts throws.
    /// Unparsable spans fall back to 0, and num becomes the weight.
    /// </summary>
    public void ParseConf(string key, int num)
    {
        string[] parts  = key.Split('_');

        type            = DataUtil.ParseEnum<CollectionType>(parts[0]);
        rowSpan         = StringUtil.TryParseString(parts[1], 0);
        colSpan         = StringUtil.TryParseString(parts[2], 0);

        numInConf       = num;
    }
}
