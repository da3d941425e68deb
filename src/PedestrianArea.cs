/*
 * Spawns pedestrians that walk between grid points in an area and keeps up to _maxNum of them
 * active at once. Idle points are named "row_col". CheckPos parses them into row and column
 * indexes, and each walk runs from a random point to another point in the same row or column.
 * Start checks the setup; if any pedestrian model bundle is missing, it requests downloads and
 * waits to Init until a download-complete event finds every bundle present. After Init, Update
 * hides pedestrians that have finished walking and adds walkers while fewer than _maxNum are
 * active. Each pedestrian type is created once and then reused from the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// 行人类型的区域
/// </summary>
public class PedestrianArea : MonoBehaviour
{

    [Tooltip("可随机行人名字")]
    [SerializeField]
    protected string[] _pedestrianNames;

    [Tooltip("激活行人的最大数量")]
    [SerializeField]
    protected int _maxNum = 1;

    [Tooltip("可移动点")]
    [SerializeField]
    protected Transform[] _idlePoint;

    [Tooltip("当激活的行人移动停止之后多久会再次激活")]
    [SerializeField]
    protected float _intervalTime = 3;


    private const string _pedstrianPerfabPath = "Assets/Art/AbResources/HopEnv/Pedestrian/{0}.prefab";

    /// <summary>
    /// Keyed by pedestrian name, with at most one instance per name, so the pool never holds more
    /// entries than _pedestrianNames.
    /// </summary>
    private Dictionary<string, PedestrianObjectBase> _pedstrianPool;
    /// <summary>
    /// Names of pool members that are currently walking.
    /// </summary>
    private List<string> _activePedstrians;
    /// <summary>
    /// Maps a "row_col" key to that point's world position.
    /// </summary>
    private Dictionary<string, Vector3> _idlePos;
    /// <summary>
    /// Row index mapped to the column indexes that have a point in that row; _colPoint is the same
    /// map the other way round.
    /// </summary>
    private Dictionary<int, List<int>> _rowPoint;
    private Dictionary<int, List<int>> _colPoint;

    private bool _hasInit = false;

    private void Start()
    {
        if (_maxNum <= 0)
        {
            MTDebug.LogError("最大可激活的行人数量为：" + _maxNum);
            return;
        }

        // Each active pedestrian needs its own name, since there is one instance per name. For
        // example, _maxNum 3 with only two names is rejected.
        if (_maxNum > _pedestrianNames.Length)
        {
            MTDebug.LogError(string.Format("最大激活行人数量{0}比可随机的行人数{1}要多", _maxNum, _pedestrianNames.Length));
            return;
        }

        if (!CheckPos())
        {
            return;
        }

        for (int i = 0; i < _pedestrianNames.Length; i++)
        {
            // Download requests start at the first missing name, because the names before it were
            // just found present.
            if (QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, _pedestrianNames[i].ToLower() + "_model.ab"))
            {
                //自动下载缺失
                for (int j = i; j < _pedestrianNames.Length; j++)
                {
                    QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, _pedestrianNames[j].ToLower() + "_model.ab");
                }
                // Init waits for OnAssetDownloadComplete, which runs it once no bundle is missing.
                QuabeRex.EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnAssetDownloadComplete);
                return;
            }
        }

        Init();

        // Registered here after a successful init; the download path above registers before
        // returning, so later downloads trigger Init.
        QuabeRex.EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnAssetDownloadComplete);
    }

    //根据名字处理 1_2 前面数字代表该点的行，后面数字代表列
    private bool CheckPos()
    {
        _rowPoint = new Dictionary<int, List<int>>();
        _colPoint = new Dictionary<int, List<int>>();
        _idlePos = new Dictionary<string, Vector3>();

        for(int i = 0; i < _idlePoint.Length; i++)
        {
            // A point named "2_3" becomes row 2, column 3. A name with more or fewer than one
            // underscore, or with a part that is not a number, fails the whole check.
            string[] name = _idlePoint[i].name.Split('_');

            if (name.Length != 2)
            {
                MTDebug.LogError("点的命名有问题 ： " + _idlePoint[i].name);
                return false;
            }
            int row = 0;
            int col = 0;

            if (!int.TryParse(name[0], out row) || !int.TryParse(name[1], out col))
            {
                MTDebug.LogError("点的命名有问题 ： " + _idlePoint[i].name);
                return false;
            }

            if(!_rowPoint.ContainsKey(row))
            {
                _rowPoint.Add(row, new List<int>());
            }

            if (!_colPoint.ContainsKey(col))
            {
                _colPoint.Add(col, new List<int>());
            }

            _rowPoint[row].Add(col);
            _colPoint[col].Add(row);
            // A duplicate row_col name makes Dictionary.Add throw.
            _idlePos.Add(row + "_" + col, _idlePoint[i].position);
        }

        //检测是否有行数上只有一个该点
        List<int> errorRows = new List<int>();
        var rowEnumerator = _rowPoint.GetEnumerator();
        while(rowEnumerator.MoveNext())
        {
            // Each entry added is the column index of a point that is alone in its row.
            if(rowEnumerator.Current.Value.Count == 1)
            {
                errorRows.Add(rowEnumerator.Current.Value[0]);
            }
        }

        for (int i = 0; i < errorRows.Count; i++)
        {
            // A point alone in both its row and its column has nowhere to walk to. For example,
            // with points 0_0, 0_1 and 2_5, row 2 holds only column 5 and column 5 holds only row
            // 2, so the check fails.
            if (_colPoint[errorRows[i]].Count == 1)
            {
                MTDebug.LogError(string.Format("点 {0}_{1} 没有同行同列的其他点", _colPoint[errorRows[i]][0], errorRows[i]));
                return false;
            }
        }

        return true;
    }

    private void Init()
    {
        // _hasInit gates Update and keeps OnAssetDownloadComplete from starting Init twice.
        _hasInit = true;
        _pedstrianPool = new Dictionary<string, PedestrianObjectBase>();
        _activePedstrians = new List<string>();

        CreatePedstrians();
    }

    private void Update()
    {
        if(!_hasInit)
        {
            return;
        }

        if(_activePedstrians == null)
        {
            return;
        }

        List<string> deactiveList = new List<string>();
        for(int i = 0; i < _activePedstrians.Count; i++)
        {
            // A pedestrian counts as finished when IsIdle is true, meaning its status is Init or
            // Done.
            if(_pedstrianPool[_activePedstrians[i]].IsIdle())
            {
                _pedstrianPool[_activePedstrians[i]].SetVisiable(false);
                deactiveList.Add(_activePedstrians[i]);
            }
        }

        // Entries are removed after the scan, so _activePedstrians is not changed while it is
        // being indexed.
        for(int i = deactiveList.Count - 1; i >= 0; i--)
        {
            _pedstrianPool[deactiveList[i]].SetVisiable(false);
            _activePedstrians.Remove(deactiveList[i]);
        }

        // At most one pedestrian is added per frame, so when several finish together the count
        // refills over the following frames.
        if(_activePedstrians.Count < _maxNum)
        {
            AddOnePedstrian();
        }
    }


    private PedestrianObjectBase CreateNewPedstrian()
    {
        // Instantiates the first name that is not yet in the pool. A name whose prefab fails to
        // load or lacks the component is skipped and tried again on the next call.
        for(int i = 0; i < _pedestrianNames.Length; i++)
        {
            string name = _pedestrianNames[i];
            if(_pedstrianPool.ContainsKey(name))
            {
                continue;
            }

            // The name fills the path's placeholder as given; unlike bundle names it is not
            // lowercased.
            GameObject obj = AssetUtility.InstantiatePrefab(string.Format(_pedstrianPerfabPath, name), true, true, true);
            if (obj == null)
            {
                MTDebug.LogError(string.Format("行人{0}找不到prefab！", name));
                continue;
            }
            obj.name = name;

            obj.transform.SetParent(this.transform);

            PedestrianObjectBase objBase = obj.GetComponent<PedestrianObjectBase>();
            if(objBase == null)
            {
                MTDebug.LogError(string.Format("行人{0}的prefab上没有挂PedestrianObjectBase脚本", name));
                continue;
            }
            _pedstrianPool.Add(name, objBase);
            return objBase;
        }

        MTDebug.LogError("There is no new pedstrian can be created!");
        return null;
    }

    private void CreatePedstrians()
    {
        for (int i = 0; i < _maxNum; i ++)
        {
            AddOnePedstrian();
        }
    }


    private void AddOnePedstrian()
    {
        // Once every name has an instance, a random pooled pedestrian that is not walking is
        // reused; until then a new one is created.
        if(_pedstrianPool.Count >= _pedestrianNames.Length)
        {
            var enumerator = _pedstrianPool.GetEnumerator();
            List<string> names = new List<string>();
            while(enumerator.MoveNext())
            {
                if(!_activePedstrians.Contains(enumerator.Current.Key))
                {
                    names.Add(enumerator.Current.Key);
                }
            }

            if(names.Count == 0)
            {
                return;
            }

            int rand = MTRandom.GetRandomInt(0, names.Count - 1);
            string startPos = GetRandomPos(string.Empty);
            // The end point is picked relative to the start, so it shares the start's row or
            // column.
            string endPos = GetRandomPos(startPos);
            if (string.IsNullOrEmpty(startPos) || string.IsNullOrEmpty(endPos))
            {
                MTDebug.LogError("随机点错误！" + "startPos : " + startPos + ", endPos : " + endPos);
                return;
            }
            string name = names[rand];
            _pedstrianPool[name].Move(_idlePos[startPos], _idlePos[endPos]);
            _activePedstrians.Add(name);

            return;
        }

        // CreateNewPedstrian may return null; nothing is added then.
        PedestrianObjectBase objBase = CreateNewPedstrian();
        if (objBase == null)
        {
            return;
        }
        string _startPos = GetRandomPos(string.Empty);
        string _endPos = GetRandomPos(_startPos);
        if (string.IsNullOrEmpty(_startPos) || string.IsNullOrEmpty(_endPos))
        {
            MTDebug.LogError("随机点错误！" + "startPos : " + _startPos + ", endPos : " + _endPos);
            return;
        }
        objBase.Move(_idlePos[_startPos], _idlePos[_endPos]);
        // objBase.name matches the pool key because CreateNewPedstrian renames each instance to
        // its pedestrian name.
        _activePedstrians.Add(objBase.name);
    }


    //startPos的格式为1_1,前面的数字代表该点的行，后面同理
    //随机返回一个点，如startPos = 0_1，则返回 0_2或1_1
    private string GetRandomPos(string startPos)
    {
        // -1 means no start point was given, which selects a fully random point further down.
        int rowPos = -1;
        int colPos = -1;
        if (!string.IsNullOrEmpty(startPos))
        {
            string[] poses = startPos.Split('_');
            if (poses.Length != 2)
            {
                MTDebug.LogError("startPos id format is Error ! id : " + startPos);
                return string.Empty;
            }
            rowPos = int.Parse(poses[0]);
            colPos = int.Parse(poses[1]);
        }

        if (rowPos >= 0) 
        {
            if(!_rowPoint.ContainsKey(rowPos) || _rowPoint[rowPos].Count == 0)
            {
                MTDebug.LogError("_rowPoint contains the row : " + rowPos);
                return string.Empty;
            }

            // Scans the row from a random index and returns the first column at or after it that
            // is not the start's own. For example, with row 0 columns [1,2,3], start 0_1 and
            // random index 0, column 1 is skipped and 0_2 is returned.
            int rand_row = MTRandom.GetRandomInt(0, _rowPoint[rowPos].Count - 1);
            for (int i = 0; i < _rowPoint[rowPos].Count; i++)
            {
                if(i < rand_row)
                {
                    continue;
                }

                if (_rowPoint[rowPos][i] == colPos)
                {
                    continue;
                }

                return string.Format("{0}_{1}", rowPos, _rowPoint[rowPos][i]);
            }

            // Reached when no column at or after the random index differs from the start, for
            // example start 0_3 with index 2 in [1,2,3]. The same scan is then tried along the
            // start's column.
            if (!_colPoint.ContainsKey(colPos) || _colPoint[colPos].Count == 0)
            {
                MTDebug.LogError("_rowPoint contains the col : " + colPos);
                return string.Empty;
            }
            int rand_col = MTRandom.GetRandomInt(0, _colPoint[colPos].Count - 1);

            for (int i = 0; i < _colPoint[colPos].Count; i++)
            {
                if (i < rand_col)
                {
                    continue;
                }

                if (_colPoint[colPos][i] == rowPos)
                {
                    continue;
                }

                return string.Format("{0}_{1}", _colPoint[colPos][i], colPos);
            }
            // Empty when neither scan found another point; callers treat an empty string as
            // failure.
            return string.Empty;
        }


        // Picks the rowRand-th row in dictionary enumeration order, then reuses rowRand to hold
        // that row's key.
        int rowRand = MTRandom.GetRandomInt(0, _rowPoint.Count - 1);
        var rowEnumerator = _rowPoint.GetEnumerator();
        int idx = 0;
        List<int> cols = null;
        while (rowEnumerator.MoveNext())
        {
            if(idx >= rowRand)
            {
                rowRand = rowEnumerator.Current.Key;
                cols = rowEnumerator.Current.Value;
                break;
            }
            idx++;
        }
        if (cols == null || cols.Count == 0)
        {
            MTDebug.LogError("Therer are something wrong!!");
            return string.Empty;
        }
        int colRand = MTRandom.GetRandomInt(0, cols.Count - 1);
        // The index is replaced by the column value stored there. For example, row 2 with columns
        // [4,7] and index 1 gives "2_7".
        colRand = cols[colRand];
        return string.Format("{0}_{1}", rowRand, colRand);
    }

    private void OnDestroy()
    {
        // Removes the download handler that Start may have registered.
        QuabeRex.EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnAssetDownloadComplete);
    }
    private void OnAssetDownloadComplete(AssetInfo asset)
    {
        for (int i = 0; i < _pedestrianNames.Length; i++)
        {
            // Every completion event rechecks all pedestrian bundles, so Init runs only once none
            // is missing, whichever asset just finished.
            if (QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, _pedestrianNames[i].ToLower() + "_model.ab"))
            {
                return;
            }
        }

        // Completions that arrive after Init, such as those seen through the registration on
        // Start's normal path, do nothing.
        if (!_hasInit)
        {
            Init();
        }
    }
}
