/*
 * Manages the hidden ducks placed on the map for the event. From EggPoints, Refresh randomly picks
 * four easy points (names containing _e_) and three hard ones into CurrentEggPoints, whose value
 * stays true while that duck is unfound. HitDuck turns a tap into raycasts, marks a matching
 * unfound duck as found, and raises FoundADuckInMapEvent with its screen position. Changes are
 * saved to MTPlayerPrefs by Serialize and restored by Deserialize in Awake. ShowDucks and
 * HideDucks only change visibility.
 */
using System.Collections.Generic;
using UnityEngine;

public class FindDucksActivityMapDucksManager : ActivityMapBaseController
{
    public static FindDucksActivityMapDucksManager instance;
    /// <summary>
    /// Event raised with the found duck's screen position as a Vector3.
    /// </summary>
    public const string FoundADuckInMapEvent = "FindDucksActivityMapDucksManager.FoundADuckInMapEvent";
    public const string MOM_DUCK_SOUND = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/Mamma_Duck_Quack_Ver_1.wav";
    public const string BABY_DUCK_SOUND = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/Baby_Duck_3_Calls_Ver_1.wav";

    public FindDucksMapItem[] EggPoints;
    public DuckMomAnimal duckMom;
    /// <summary>
    /// Maps each selected point to its still-unfound flag; found points stay as false entries until
    /// the next Refresh.
    /// </summary>
    private Dictionary<FindDucksMapItem, bool> CurrentEggPoints;
    private const string prefsKey = "MapDucksManager_map_duck_current_points";

    /// <summary>
    /// Set by CheatShowDuckPoints after showing every point; ShowDucks clears it.
    /// </summary>
    private bool _cheatVisiable;
    
    /// <summary>
    /// Refresh needs at least this many easy and hard candidates, or it selects nothing.
    /// </summary>
    private int totalEasyEggCount = 4;
    private int totalHardEggCount = 3;

    /// <summary>
    /// 自动在该节点下挂载所有鸭子点的引用
    /// </summary>
    [ContextMenu("自动挂载EggPoints的引用")]
    public void AutoFindChildDuck()
    {
        // Editor helper: every child of the first child becomes an egg point in sibling order, and
        // gets a FindDucksMapItem if it lacks one. Saved state stores these indices, so reordering
        // children changes which saved points load.
        int maxCount = this.transform.GetChild(0).childCount;
        EggPoints = new FindDucksMapItem[maxCount];
        for (int i = 0; i < maxCount; i++)
        {
            FindDucksMapItem item = this.transform.GetChild(0).GetChild(i).GetComponent<FindDucksMapItem>();
            if (item == null)
            {
                item = this.transform.GetChild(0).GetChild(i).gameObject.AddComponent<FindDucksMapItem>();
            }
            EggPoints[i] = item;
        }
    }

    /// <summary>
    /// 自动挂载子节点的引用
    /// </summary>
    [ContextMenu("自动挂载子节点的引用")]
    public void AutoFindMapDuckChildPoint()
    {
        for (int i = 0; i < EggPoints.Length; i++)
        {
            EggPoints[i].AutoFindDuckChild();
        }
    }

    protected override void Awake()
    {
        // Every point starts hidden; the saved selection is loaded here but shown only when
        // ShowDucks runs.
        base.Awake();
        instance = this;
        CurrentEggPoints = new Dictionary<FindDucksMapItem, bool>();

        // Loops over EggPoints.Length.
        int count = EggPoints.Length;
        for (int i = 0; i < count; i++)
        {
            EggPoints[i].SetVisiable(false);
        }

        Deserialize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    public void HitDuck(Vector3 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        // Checks every collider along a 500-unit ray. A hit counts only when its collider's
        // grandparent is a selected point that is still unfound.
        RaycastHit[] hits = Physics.RaycastAll(ray, 500);
        foreach (var hit in hits)
        {
            foreach (var item in CurrentEggPoints.Keys)
            {
                if (hit.collider.transform.parent == null || hit.collider.transform.parent.parent == null)// egg的碰撞会与父节点的碰撞重合，需要判断层级，相同只算一次
                {
                    continue;
                }
                if (item.gameObject == hit.collider.transform.parent.parent.gameObject && CurrentEggPoints[item])
                {
                    // Marks the duck found, hides it and saves, then returns, so one tap finds at
                    // most one duck.
                    CurrentEggPoints[item] = false;
                    item.SetVisiable(false);
                    Serialize();
                    Vector3 worldPos = Camera.main.WorldToScreenPoint(hit.collider.transform.position);
                    QuabeRex.EventManager.ExecuteEvent<Vector3>(FoundADuckInMapEvent, worldPos);
                    SoundManager.Instance.PlaySoundBundle(BABY_DUCK_SOUND);
                    return;
                }
            }
        }
    }

    public void Refresh()
    {
        // Hides the still-visible points of the old selection before clearing it.
        foreach (var item in CurrentEggPoints.Keys)
        {
            if (CurrentEggPoints[item])
            {
                item.SetVisiable(false);
            }
        }
        CurrentEggPoints.Clear();
        
        List<FindDucksMapItem> easyPoints = new List<FindDucksMapItem>();
        List<FindDucksMapItem> hardPoints = new List<FindDucksMapItem>();

        // Saved entries equal to a bare index (unfound points) keep that point out of the new
        // pool. Entries ending in _ do not match i.ToString(), so those points stay eligible.
        string[] actived = MTPlayerPrefs.GetString(prefsKey, string.Empty).Split('|');
        for (int i = 0; i < EggPoints.Length; i++)
        {
            bool isActived = false;
            for (int j = 0; j < actived.Length; j++)
            {
                if (actived[j] == i.ToString())
                {
                    isActived = true;
                    break;
                }
            }
            if (isActived)
            {
                continue;
            }

            string name = EggPoints[i].gameObject.name;
            if (name.Contains("_e_"))
            {
                easyPoints.Add(EggPoints[i]);
            }
            else
            {
                hardPoints.Add(EggPoints[i]);
            }
        }
        // With too few candidates an error is logged and the selection stays empty without saving.
        if (easyPoints.Count < totalEasyEggCount)
        {
            MTDebug.LogError("map egg ESAY point 数量太少");
            return;
        }
        if (hardPoints.Count < totalHardEggCount)
        {
            MTDebug.LogError("map egg HARD point 数量太少");
            return;
        }

        for (int i = 0; i < totalEasyEggCount; i++)
        {
            // Picking a random index and then removing it means no point is chosen twice.
            int index = UnityEngine.Random.Range(0, easyPoints.Count);
            CurrentEggPoints.Add(easyPoints[index], true);
            easyPoints.RemoveAt(index);
        }

        for (int i = 0; i < totalHardEggCount; i++)
        {
            int index = UnityEngine.Random.Range(0, hardPoints.Count);
            CurrentEggPoints.Add(hardPoints[index], true);
            hardPoints.RemoveAt(index);
        }

        Serialize();
    }

    public void ShowDucks()
    {
        foreach (var item in CurrentEggPoints.Keys)
        {
            item.SetVisiable(CurrentEggPoints[item]);
        }
        if (duckMom != null)
        {
            duckMom.gameObject.SetActive(true);
        }
        _cheatVisiable = false;
    }

    public void HideDucks(bool hideMom = false)
    {
        foreach (var item in CurrentEggPoints.Keys)
        {
            item.SetVisiable(false);
        }
        if (hideMom && duckMom != null)
        {
            duckMom.gameObject.SetActive(false);
        }
    }

    private void Deserialize()
    {
        CurrentEggPoints.Clear();
        string str = MTPlayerPrefs.GetString(prefsKey, string.Empty);
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] actived = str.Split('|');
        for (int i = 0; i < actived.Length; i++)
        {
            // Entry format: a bare index means unfound (true), and an index followed by _ means
            // found (false).
            bool isHided = !actived[i].Contains("_");
            int index = int.Parse(actived[i].Replace("_", string.Empty));
            CurrentEggPoints.Add(EggPoints[index], isHided);
        }
    }

    private void Serialize()
    {
        string str = string.Empty;
        foreach (var item in CurrentEggPoints.Keys)
        {
            for (int i = 0; i < EggPoints.Length; i++)
            {
                if (EggPoints[i] == item)
                {
                    // Example: point 2 unfound and point 7 found build 2|7_|, which is saved as
                    // 2|7_ once the trailing separator is dropped.
                    str += i + (CurrentEggPoints[item] ? "|" : "_|");
                    break;
                }
            }
        }
        MTPlayerPrefs.SetString(prefsKey, str.Substring(0, str.Length - 1));
    }

    public void Reset()
    {
        // Only the saved key is removed; the in-memory selection stays until Deserialize or
        // Refresh.
        MTPlayerPrefs.DeleteKey(prefsKey);
    }

    public void CheatShowDuckPoints()
    {
        // Shows every egg point, selected or not; repeated calls do nothing until ShowDucks resets
        // the flag.
        if (_cheatVisiable)
        {
            return;
        }

        if (EggPoints != null)
        {
            for (int i = 0; i < EggPoints.Length; i++)
            {
                if (EggPoints[i] != null)
                {
                    EggPoints[i].SetVisiable(true);
                }
            }
        }
        
        _cheatVisiable = true;
    }
}
