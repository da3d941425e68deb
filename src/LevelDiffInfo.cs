/*
 * Holds lists of seed numbers for each difficulty segment, parsed from a config string, and hands
 * them out in shuffled order. A caller first calls UpdateCurrSegment with a difficulty factor to
 * select a segment, then reads currSeed repeatedly. Each read advances through the shuffled list
 * and reshuffles after the last entry. With an empty config both members do nothing and currSeed
 * returns 0.
 */
using System;
using QuabeRex.Utils;

/// <summary>
/// 关卡难度信息配置
/// </summary>
class LevelDiffInfo
{
    /// <summary>
    /// Exclusive upper difficulty bounds for every segment but the last, so this array is one
    /// shorter than the segment count.
    /// </summary>
    private int[] _segmentRange;
    private int[][] _segmentSeeds;
    /// <summary>
    /// Stays -1 until UpdateCurrSegment picks a segment; currSeed needs a segment to be set first.
    /// </summary>
    private int _currSegment = -1;
    private int _currSeed = -1;

    public LevelDiffInfo(string conf)
    {
        if (string.IsNullOrEmpty(conf))
            return;

        // Format is bound:seed,seed;... with no bound on the last segment, e.g. 10:1,2;20:3;4,5
        // gives bounds [10,20] and seed lists [1,2], [3] and [4,5].
        var segments = conf.Split(';');
        _segmentRange = new int[segments.Length - 1];
        _segmentSeeds = new int[segments.Length][];
        for (int i = 0, ilen = segments.Length; i < ilen; i++)
        {
            var segment = segments[i];
            // An empty segment leaves its seed list null.
            if (string.IsNullOrEmpty(segment))
                continue;

            // 先解析范围
            int r = segment.IndexOf(':');
            if (r != -1)
                _segmentRange[i] = int.Parse(segment.Substring(0, r));

            // 解析生成器列表
            var seeds = segment.Substring(r + 1).Split(',');
            _segmentSeeds[i] = new int[seeds.Length];
            for (int n = 0, nlen = seeds.Length; n < nlen; n++)
                _segmentSeeds[i][n] = int.Parse(seeds[n]);
        }
    }

    /// <summary>
    /// 取得当前关卡的随机种子
    /// </summary>
    public int currSeed
    {
        get
        {
            if (_segmentRange == null)
                return 0;

            // Pre-increment from -1 makes the first read return index 0; passing the end
            // reshuffles the list and restarts at 0.
            _currSeed++;
            if (_currSeed == _segmentSeeds[_currSegment].Length)
            {
                _currSeed = 0;
                DataUtil.ShuffleArray(_segmentSeeds[_currSegment]);
            }

            return _segmentSeeds[_currSegment][_currSeed];
        }
    }

    /// <summary>
    /// 更新当前难度区间，同时生成一组随机序列
    /// </summary>
    /// <param name="diffFactor">难度系数</param>
    public void UpdateCurrSegment(int diffFactor)
    {
        if (_segmentRange == null)
            return;

        int segment = -1;
        for (int i = 0, ilen = _segmentRange.Length; i < ilen; i++)
        {
            // Strict comparison: with bounds [10,20], factor 9 selects segment 0, 10 selects
            // segment 1, and 25 matches none.
            if (diffFactor < _segmentRange[i])
            {
                segment = i;
                break;
            }
        }

        if(segment == -1)  // 超出范围则取最后范围
            segment = _segmentRange.Length;

        // Only a change of segment resets and reshuffles; repeating the same factor keeps the
        // position in the current order.
        if (_currSegment != segment)
        {
            _currSegment = segment;
            _currSeed = -1;
            DataUtil.ShuffleArray(_segmentSeeds[_currSegment]);
        }
    }
}
