/*
 * Populates a map with NPCs drawn from a pool keyed by name. Refresh resets every
 * MapNPCController, picks random target counts and fills special idle routes first. It passes how
 * many it placed to CreateNPCs, which fills the regular idle routes and then starts walkers.
 * _activeNPCs holds the names currently in use: AddOneNPC and TryAddOneNPC add to it, and each
 * controller removes its names through UnActivePath when it hides. Update then keeps adding
 * walkers while the active count is below the combined targets.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Holoville.HOTween.Core;

using Holoville.HOTween;
using UnityEngine;
using UnityEngine.UI;
using MTRandom = QuabeRex.Actions.MTRandom;
using QuabeRex.Actions;

public class MapNPCManager : MapAutoDownloadObjManagerBase {
    /// <summary>
    /// One instance per prefab name, created on first need and reused afterwards, so a given NPC
    /// can appear at most once at a time.
    /// </summary>
    private Dictionary<string, MapNPCObject> _NPCPool = null;
    /// <summary>
    /// Names currently placed. A name that is in the pool but absent here is free to reuse.
    /// </summary>
    private List<string> _activeNPCs = null;
    [SerializeField]
    private MapNPCController[] _NPCPaths;
    [SerializeField]
    private MapNPCController[] _NPCStillPaths;
    [SerializeField]
    private MapNPCController[] _specialStillPaths;

    /// <summary>
    /// Upper bounds for the random counts drawn in Refresh.
    /// </summary>
    private int _maxMoveNum = 3;
    private int _maxStillNum = 2;
    private int _currentRandomMoveNPCNum = 3;
    private int _currentRandomStillNPCNum = 2;

    /// <summary>
    /// Resetting first hides and releases every NPC from the previous layout, so AddOneNPC sees
    /// them as free. Special routes are filled before regular ones so that their count reduces how
    /// many regular still NPCs are placed.
    /// </summary>
    protected override void Refresh()
    {
        for(int i = 0; i < _NPCPaths.Length; i ++)
        {
            _NPCPaths[i].Reset();
        }
        for (int i = 0; i < _NPCStillPaths.Length; i++)
        {
            _NPCStillPaths[i].Reset();
        }
        for (int i = 0; i < _specialStillPaths.Length; i++)
        {
            _specialStillPaths[i].Reset();
        }
        if (_NPCPool == null)
        {
            _NPCPool = new Dictionary<string, MapNPCObject>();
        }
        if (_activeNPCs == null)
        {
            _activeNPCs = new List<string>();
        }

        _currentRandomMoveNPCNum = MTRandom.GetRandomInt(1, _maxMoveNum);
        _currentRandomStillNPCNum = MTRandom.GetRandomInt(1, _maxStillNum);
        int specialNum = CreateSpecialNPC();
        CreateNPCs(specialNum);
    }
    /// <summary>
    /// Adds at most one walker per frame while active NPCs, still ones included, are fewer than the
    /// two targets together. Nothing happens before the base class sets _hasInit or before the
    /// first Refresh creates the list.
    /// </summary>
    void Update()
    {
        if (!_hasInit)
            return;

        if (_activeNPCs == null)
            return;

        if (_activeNPCs.Count < _currentRandomMoveNPCNum + _currentRandomStillNPCNum)
        {
            AddRandomMoveNPC();
        }
    }

    private GameObject CreateNewNPC(string npcName = "")
    {
        // Goes through a copy of _objNames in the order GetRandomList returns, skipping names
        // already pooled and, when npcName is given, every other name. The first name that
        // instantiates and carries a MapNPCObject is parented here, pooled and returned; a missing
        // prefab or component logs and moves on. Null means no unpooled name could be made, which
        // includes the case where npcName is already pooled.
        var objNames = MTRandom.GetRandomList(new List<string>(_objNames));
        for (int i = 0; i < objNames.Count; i++)
        {
            var name = objNames[i];
            if (!string.IsNullOrEmpty(npcName) && name != npcName)
                continue;

            if (!_NPCPool.ContainsKey(name))
            {
                GameObject obj = InstanceObj(name);
                if (obj == null)
                {
                    MTDebug.LogError(string.Format("行人{0}找不到prefab！", name));
                    continue;
                }
                obj.name = name;

                obj.transform.SetParent(transform);
                MapNPCObject npc = obj.GetComponent<MapNPCObject>();
                if(npc == null)
                {
                    MTDebug.LogError(string.Format("行人{0}的prefab上没有挂MapNPCObject脚本！", name));
                    continue;
                }
                _NPCPool.Add(name, npc);
                return obj;
            }
        }

        MTDebug.LogError("There is no new npc can be created!");
        return null;
    }
    private void CreateNPCs(int specialNum)
    {
        int stillCount = specialNum;
        int spePathIndex = -1;
        int spePointIndex = -1;
        // A cheat value such as "2_1" forces idle point 1 of still route 2, if that point is in
        // range and passes IsActive. Both parts must parse as integers.
        if(!string.IsNullOrEmpty(CheatPanel.RandomNPCIdlePoint))
        {
            string[] values = CheatPanel.RandomNPCIdlePoint.Split('_');
            spePathIndex = int.Parse(values[0]);
            spePointIndex = int.Parse(values[1]);
        }

        for (int i = 0; i < _NPCStillPaths.Length; i ++ )
        {
            // stillCount starts at the special count; for example, a target of 2 with one special
            // NPC leaves one slot. A chat point adds two, so the total can end one above the
            // target.
            if (stillCount >= _currentRandomStillNPCNum)
                break;

            if(_NPCStillPaths[i].IsActive())
            {
                if (!_NPCStillPaths[i].CheckIdlePathVaild())
                {
                    MTDebug.LogError(string.Format("_NPCStillPaths[{0}]'s idlePath is error!", i));
                    continue;
                }

                MapNPCIdlePoint usingIdlePoint = null;
                if(i == spePathIndex && spePointIndex < _NPCStillPaths[i].idlePath.Length && spePointIndex >= 0 
                    && _NPCStillPaths[i].idlePath[spePointIndex].IsActive())
                {
                    usingIdlePoint = _NPCStillPaths[i].idlePath[spePointIndex];
                }
                if(usingIdlePoint == null)
                {
                    var activePoints = new List<MapNPCIdlePoint>();
                    for (int k = 0; k < _NPCStillPaths[i].idlePath.Length; k++)
                    {
                        if (_NPCStillPaths[i].idlePath[k].IsActive())
                        {
                            activePoints.Add(_NPCStillPaths[i].idlePath[k]);
                        }
                    }
                    if (activePoints.Count == 0)
                        continue;

                    // Draws an index from 0 to Count-1 among only the points that passed IsActive.
                    int random = MTRandom.GetRandomInt(0, activePoints.Count - 1);
                    usingIdlePoint = activePoints[random];
                }

                // AddOneNPC can return an empty name when every pooled NPC is busy; the point is
                // then left empty.
                var npcName = AddOneNPC();
                if (string.IsNullOrEmpty(npcName))
                    continue;
                switch (usingIdlePoint.PointType)
                {
                    case MapNPCIdlePoint.IdlePointType.IdleSit:
                    case MapNPCIdlePoint.IdlePointType.IdleStand:
                        _NPCStillPaths[i].StartStill(usingIdlePoint, this, _NPCPool[npcName], null);
                        stillCount ++;
                        break;
                    case MapNPCIdlePoint.IdlePointType.IdleChat:
                        string npcName2 = AddOneNPC();
                        if (string.IsNullOrEmpty(npcName2))
                        {
                            // With no partner free, the first name is released and the point stays
                            // empty.
                            _activeNPCs.Remove(npcName);
                            break;
                        }
                        _NPCStillPaths[i].StartStill(usingIdlePoint, this, _NPCPool[npcName], _NPCPool[npcName2]);
                        stillCount += 2;
                        break;
                }
            }
        }

        // Walkers are started after the still NPCs, so they take whatever pool entries are left.
        for (int i = 0; i < _currentRandomMoveNPCNum; i ++ )
        {
            AddRandomMoveNPC();
        }
    }
    /// <summary>
    /// Places at most one NPC or chat pair per active special route, and stops once
    /// _currentRandomStillNPCNum routes are filled; a chat pair counts as one here. A special point
    /// asks for its exact NPC by name, while other point types take any free NPC.
    /// </summary>
    private int CreateSpecialNPC()
    {
        int specialCount = 0;
        for (int i = 0; i < _specialStillPaths.Length; i++)
        {
            if (_specialStillPaths[i].IsActive())
            {
                if (!_specialStillPaths[i].CheckSpecialPathVaild())
                {
                    MTDebug.LogError(string.Format("_specialStillPaths[{0}]'s idlePath is error!", i));
                    continue;
                }

                var activePoints = new List<MapNPCIdlePoint>();
                for (int k = 0; k < _specialStillPaths[i].idlePath.Length; k++)
                {
                    if (_specialStillPaths[i].idlePath[k].IsActive())
                    {
                        activePoints.Add(_specialStillPaths[i].idlePath[k]);
                    }
                }
                if (activePoints.Count == 0)
                    continue;

                int random = MTRandom.GetRandomInt(0, activePoints.Count - 1);
                var usingIdlePoint = activePoints[random];

                string npcName = string.Empty;
                if (usingIdlePoint.PointType == MapNPCIdlePoint.IdlePointType.IdleSpecial)
                {
                    if (!TryAddOneNPC(usingIdlePoint.specialNPCName))
                        continue;

                    npcName = usingIdlePoint.specialNPCName;
                }
                else
                    npcName = AddOneNPC();
                if (string.IsNullOrEmpty(npcName))
                    continue;


                switch (usingIdlePoint.PointType)
                {
                    case MapNPCIdlePoint.IdlePointType.IdleSit:
                        _specialStillPaths[i].StartStill(usingIdlePoint, this, _NPCPool[npcName], null);
                        break;
                    case MapNPCIdlePoint.IdlePointType.IdleStand:
                        _specialStillPaths[i].StartStill(usingIdlePoint, this, _NPCPool[npcName], null);
                        break;
                    case MapNPCIdlePoint.IdlePointType.IdleChat:
                        string npcName2 = AddOneNPC();
                        if (string.IsNullOrEmpty(npcName2))
                        {
                            _activeNPCs.Remove(npcName);
                            // This continue applies to the outer for loop, so a failed chat pair
                            // skips specialCount++ for that route.
                            continue;
                        }
                        _specialStillPaths[i].StartStill(usingIdlePoint, this, _NPCPool[npcName], _NPCPool[npcName2]);
                        break;
                    case MapNPCIdlePoint.IdlePointType.IdleSpecial:
                        _specialStillPaths[i].StartSpecialStill(usingIdlePoint, this, _NPCPool[npcName]);
                        break;
                }
                specialCount++;

                if (specialCount >= _currentRandomStillNPCNum)
                    break;
            }
        }
        return specialCount;
    }

    /// <summary>
    /// 返回的是新添加的npc的名字
    /// </summary>
    private string AddOneNPC()
    {
        // Once every name has an instance, this reuses a randomly chosen pooled NPC that is not in
        // _activeNPCs, or returns empty when all are busy. Before that point it always creates a
        // new instance rather than reusing an idle one.
        if (_NPCPool.Count >= _objNames.Length)
        {
            var it = _NPCPool.GetEnumerator();
            var notActiveNPCNames = new List<string>();
            while (it.MoveNext())
            {
                if (!_activeNPCs.Contains(it.Current.Key))
                {
                    notActiveNPCNames.Add(it.Current.Key);
                }
            }
            if (notActiveNPCNames.Count == 0)
                return string.Empty;

            int r = MTRandom.GetRandomInt(0, notActiveNPCNames.Count - 1);
            var npcName = notActiveNPCNames[r];
            _activeNPCs.Add(npcName);
            return npcName;
        }
        // Creation runs first, and the name joins _activeNPCs only when an object exists, so a
        // failed creation reserves nothing.
        GameObject npcObj = CreateNewNPC();
        if (npcObj == null)
            return string.Empty;

        //这句话一定要在这里，不可以更改的顺序
        _activeNPCs.Add(npcObj.name);
        return npcObj.name;
    }
    /// <summary>
    /// Reuses the named NPC if it is pooled and free, and otherwise tries to create it. It returns
    /// false when the name is pooled but busy or its prefab cannot be instantiated, so a special
    /// NPC is never placed twice.
    /// </summary>
    private bool TryAddOneNPC(string npcName)
    {
        var it = _NPCPool.GetEnumerator();
        var notActiveNPCNames = new List<string>();
        while (it.MoveNext())
        {
            if (!_activeNPCs.Contains(it.Current.Key))
            {
                notActiveNPCNames.Add(it.Current.Key);
            }
        }

        if(notActiveNPCNames.Count > 0)
        {
            bool isNotOwn = true;
            for(int i = 0; i < notActiveNPCNames.Count; i ++)
            {
                if(notActiveNPCNames[i] == npcName)
                {
                    isNotOwn = false;
                    break;
                }
            }
            if(!isNotOwn)
            {
                _activeNPCs.Add(npcName);
                return true;
            }
        }

        GameObject npcObj = CreateNewNPC(npcName);
        if (npcObj == null)
            return false;

        //这句话一定要在这里，不可以更改的顺序
        _activeNPCs.Add(npcName);
        return true;
    }

    private void AddRandomMoveNPC()
    {
        // The name is reserved before a free route is looked for. A route qualifies when its
        // controller is in Hide and passes IsActive, and one is drawn at random from those.
        var npcName = AddOneNPC();

        List<int> activePaths = new List<int>();
        for (int i = 0; i < _NPCPaths.Length; i++)
        {
            if (_NPCPaths[i].CurrentState == MapNPCController.ActionState.Hide && _NPCPaths[i].IsActive())
            {
                activePaths.Add(i);
            }
        }

        if (_NPCPool.ContainsKey(npcName) && activePaths.Count > 0)
        {
            int random = MTRandom.GetRandomInt(0, activePaths.Count - 1);
            _NPCPaths[activePaths[random]].StartMove(_NPCPool[npcName], this);
        }
    }

    /// <summary>
    /// Called from a controller's Hide. Both names of a chat pair are released, and a controller
    /// with no NPC attached is ignored.
    /// </summary>
    public void UnActivePath(MapNPCController npcController)
    {
        if (_activeNPCs == null)
            return;

        if (npcController == null || string.IsNullOrEmpty(npcController.NPCName))
            return;

        _activeNPCs.Remove(npcController.NPCName);

        if (!string.IsNullOrEmpty(npcController.NPCName2))
        {
            _activeNPCs.Remove(npcController.NPCName2);
        }
    }
    [ContextMenu("自动挂上路径的引用")]
    public void AutoFindPathReference()
    {
        // Expects children named path, stillPath and specialPath. Each child under those must
        // carry a MapNPCController, which then collects its own points; a child without one logs
        // and leaves a null entry.
        Transform path = transform.Find("path");
        Transform idlePath = transform.Find("stillPath");
        Transform specialIdlePath = transform.Find("specialPath");
        _NPCPaths = new MapNPCController[path.childCount];
        _NPCStillPaths = new MapNPCController[idlePath.childCount];
        _specialStillPaths = new MapNPCController[specialIdlePath.childCount];
        for (int i = 0; i < path.childCount; i ++ )
        {
            Transform child = path.GetChild(i);
            _NPCPaths[i] = child.GetComponent<MapNPCController>();
            if(_NPCPaths[i] == null)
            {
                Debug.LogError(string.Format("child [{0}] has add script 'MapNPCController'", child.name));
                continue;
            }
            _NPCPaths[i].AutoAddPathPoints();
        }

        //给NPCStillPaths自动添加路径
        for (int i = 0; i < idlePath.childCount; i ++)
        {
            Transform child = idlePath.GetChild(i);
            _NPCStillPaths[i] = child.GetComponent<MapNPCController>();
            if(_NPCStillPaths[i] == null)
            {
                Debug.LogError(string.Format("child [{0}] has add script 'MapNPCController'", child.name));
                continue;
            }
            _NPCStillPaths[i].AutoAddPathPoints();
        }

        //给特殊的NPCStillPaths自动添加路径
        for (int i = 0; i < specialIdlePath.childCount; i++)
        {
            Transform child = specialIdlePath.GetChild(i);
            _specialStillPaths[i] = child.GetComponent<MapNPCController>();
            if (_specialStillPaths[i] == null)
            {
                Debug.LogError(string.Format("child [{0}] has add script 'MapNPCController'", child.name));
                continue;
            }
            _specialStillPaths[i].AutoAddPathPoints();
        }
    }

    /// <summary>
    /// Forwards the pause to every assigned controller; each one hides or shows its own NPCs and
    /// freezes its timers.
    /// </summary>
    public void PauseOrResume(bool isPause)
    {
        for(int i = 0; i < _NPCPaths.Length; i ++)
        {
            if(_NPCPaths[i] != null)
            {
                _NPCPaths[i].SetPause(isPause);
            }
        }
        for (int i = 0; i < _NPCStillPaths.Length; i++)
        {
            if (_NPCStillPaths[i] != null)
            {
                _NPCStillPaths[i].SetPause(isPause);
            }
        }
        for (int i = 0; i < _specialStillPaths.Length; i++)
        {
            if (_specialStillPaths[i] != null)
            {
                _specialStillPaths[i].SetPause(isPause);
            }
        }
    }

    [ContextMenu("强制刷新")]
    public void ForcRefresh()
    {
        OnActivityStart(ActivityType.Undefined);
    }
}
