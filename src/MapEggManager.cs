/*
 * Manages the hidden map eggs. Each child of this object is an egg point. Refresh picks 4 easy
 * points (names containing "_e_") and 3 hard ones, skipping points left unfound in the previous
 * round. HitEgg raycasts a tap, marks the hit egg as found and raises FoundAnEggInMapEvent with
 * its screen position and type. The current points live in PlayerPrefs as '|'-separated child
 * indices, with a trailing '_' for a found egg. Awake restores them, and ShowEggs or HideEggs
 * toggle them.
 */
using UnityEngine;
using QuabeRex;
using System.Collections.Generic;

public class MapEggManager : MonoBehaviour
{
    public static MapEggManager instance;

    public const string FoundAnEggInMapEvent = "MapEggManager.FoundAnEggInMapEvent";

    // 常量
    private const string prefsKey = "MapEggManager_map_egg_current_points";
    /// <summary>
    /// Refresh needs at least this many unused points in each group, or it picks none.
    /// </summary>
    private int totalEasyEggCount = 4;
    private int totalHardEggCount = 3;

    // 彩蛋点
    private GameObject[] EggPoints;

    // 当前每个彩蛋点的状态
    private Dictionary<GameObject, bool> CurrentEggPoints;

    private void Awake()
    {
        instance = this;

        // 彩蛋点列表
        CurrentEggPoints = new Dictionary<GameObject, bool>();
        // A point's saved id is its child index, so reordering children changes which points saved
        // data refers to.
        int count = transform.childCount;
        EggPoints = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            EggPoints[i] = transform.GetChild(i).gameObject;
            EggPoints[i].SetActive(false);
        }

        // 反序列化
        Deserialize();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    // 点到彩蛋
    public void HitEgg(Vector3 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        // Hits up to 500 units away count when the collider's parent is a still-visible current
        // point whose name starts with "Mapegg".
        var hits = Physics.RaycastAll(ray, 500);
        foreach (var hit in hits)
        {
            foreach (var point in CurrentEggPoints.Keys)
            {
                if (hit.collider.transform.parent == null)
                {
                    continue;
                }
                if (hit.collider.transform.parent.name.StartsWith("Mapegg") && point == hit.collider.transform.parent.gameObject && CurrentEggPoints[point])
                {
                    CurrentEggPoints[point] = false;
                    point.gameObject.SetActive(false);
                    Serialize();
                    // The type is the third '_'-separated part of the point name; a name with
                    // fewer parts makes this index throw.
                    string type = point.name.Split('_')[2];
                    Vector3 from = Camera.main.WorldToScreenPoint(point.transform.position);
                    EventManager.ExecuteEvent(FoundAnEggInMapEvent, from, type);
                    // Returns after the first match, so one tap finds at most one egg.
                    return;
                }
            }
        }
    }

    // 刷新彩蛋状态
    public void Refresh()
    {
        // 清理上一次彩蛋次数
        foreach (var point in CurrentEggPoints.Keys)
        {
            // Only unfound eggs are hidden here; found ones were deactivated in HitEgg.
            if (CurrentEggPoints[point])
            {
                point.SetActive(false);
            }
        }
        CurrentEggPoints.Clear();

        List<GameObject> unactivePoints_level1 = new List<GameObject>();
        List<GameObject> unactivePoints_level30 = new List<GameObject>();

        // 获取没有被剔除的彩蛋点
        string[] _usedIndexes = PlayerPrefs.GetString(prefsKey, string.Empty).Split('|');
        for (int i = 0; i < EggPoints.Length; i++)
        {
            // 如果在被使用名单列表里，跳过本次循环 
            bool isUsedPoint = false;
            for (int j = 0; j < _usedIndexes.Length; j++)
            {
                if (_usedIndexes[j] == i.ToString())
                {
                    isUsedPoint = true;
                    break;
                }
            }

            if (isUsedPoint)
            {
                continue;
            }

            // 根据命名，筛选出当前未用的1关15彩和30关15彩的id
            string _name = EggPoints[i].gameObject.name;
            // Points named with "_e_" go to the easy group; every other point goes to the hard
            // group.
            if (_name.Contains("_e_"))
            {
                unactivePoints_level1.Add(EggPoints[i]);
            }
            else
            {
                unactivePoints_level30.Add(EggPoints[i]);
            }
        }

        // 彩蛋点数量安全性检查
        if (unactivePoints_level1.Count < totalEasyEggCount)
        {
            MTDebug.LogError("map egg ESAY point 数量太少");
            return;
        }

        if (unactivePoints_level30.Count < totalHardEggCount)
        {
            MTDebug.LogError("map egg HARD point 数量太少");
            return;
        }

        // 随机生成新彩蛋
        for (int i = 0; i < totalEasyEggCount; i++)
        {
            // The int Random.Range excludes its upper bound; removing each pick draws without
            // repeats.
            int index = Random.Range(0, unactivePoints_level1.Count);
            CurrentEggPoints.Add(unactivePoints_level1[index], true);
            unactivePoints_level1.RemoveAt(index);
        }

        for (int i = 0; i < totalHardEggCount; i++)
        {
            int index = Random.Range(0, unactivePoints_level30.Count);
            CurrentEggPoints.Add(unactivePoints_level30[index], true);
            unactivePoints_level30.RemoveAt(index);
        }

        // 序列化记录
        Serialize();
    }

    // 显示彩蛋
    public void ShowEggs()
    {
        foreach (var point in CurrentEggPoints.Keys)
        {
            // Only eggs not yet found are shown.
            point.gameObject.SetActive(CurrentEggPoints[point]);
        }
    }

    // 隐藏彩蛋
    public void HideEggs()
    {
        foreach (var point in CurrentEggPoints.Keys)
        {
            point.gameObject.SetActive(false);
        }
    }

    // 反序列化
    private void Deserialize()
    {
        CurrentEggPoints.Clear();
        string fullData = PlayerPrefs.GetString(prefsKey, string.Empty);
        if (string.IsNullOrEmpty(fullData))
        {
            // 没数据就不处理了
            return;
        }

        string[] splitedData = fullData.Split('|');
        for (int i = 0; i < splitedData.Length; i++)
        {
            // An entry with '_' is a found egg; the '_' is stripped before parsing, so "5_" gives
            // index 5, not visible. A non-numeric entry makes int.Parse throw.
            bool visible = !splitedData[i].Contains("_");
            int index = int.Parse(splitedData[i].Replace("_", string.Empty));
            CurrentEggPoints.Add(EggPoints[index], visible);
        }
    }

    // 序列化
    private void Serialize()
    {
        string fullData = string.Empty;

        foreach (var point in CurrentEggPoints.Keys)
        {
            for (int i = 0; i < EggPoints.Length; i++)
            {
                if (EggPoints[i] == point)
                {
                    // Each entry is written as "i|" or "i_|" and the final '|' is dropped: 2
                    // visible and 5 found give "2|5_|", saved as "2|5_".
                    fullData += i + (CurrentEggPoints[point] ? "|" : "_|");
                    break;
                }
            }
        }
        PlayerPrefs.SetString(prefsKey, fullData.Substring(0, fullData.Length - 1));
    }

    public void Reset()
    {
        // Only the saved key is removed; the points in memory stay until the next Refresh or
        // Deserialize.
        PlayerPrefs.DeleteKey(prefsKey);
    }
}
