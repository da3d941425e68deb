/*
 * Starts cars in pairs on two parallel route arrays, where index i of _carPaths and _carPaths2
 * forms one route pair. Car objects are pooled by name, at most one per entry in _objNames, and
 * _activeCars holds the names currently driving. Refresh resets every route and starts a pair, and
 * Update starts another pair whenever the active list is empty. Each MapCarController removes its
 * car's name through UnActivePath when it hides. A pair is placed only on a route pair whose two
 * controllers are both hidden and both pass their activity checks.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;

/// <summary>
/// 汽车Manager
/// 跳过的活主要由MapCarController控制
/// </summary>
public class MapCarManager : MapAutoDownloadObjManagerBase
{
    // 可用的路线，有两条路线
    // 路线0
    [SerializeField]
    private MapCarController[] _carPaths;

    // 路线1
    [SerializeField]
    private MapCarController[] _carPaths2;

    // 汽车池
    private Dictionary<string, GameObject> _carPool;

    // 当前在行驶的汽车列表
    private List<string> _activeCars;

    protected override bool CheckVaild()
    {
        // Base checks run first. The two arrays must have equal length because AddDoubleCars and
        // ForceChangePauseStatus index both of them with the same i.
        if (!base.CheckVaild())
        {
            return false;
        }

        // 两个路线的数量必须一致
        if (_carPaths.Length != _carPaths2.Length)
        {
            MTDebug.LogError("_carPaths.Length != _carPaths2.Length");
            return false;
        }

        // 检查是否有空引用
        for (int i = 0; i < _carPaths.Length; i++)
        {
            if (_carPaths[i] == null)
            {
                MTDebug.LogError(string.Format("_carPaths[{0}] is null!", i));
                return false;
            }
        }

        for (int i = 0; i < _carPaths2.Length; i++)
        {
            if (_carPaths2[i] == null)
            {
                MTDebug.LogError(string.Format("_carPaths2[{0}] is null!", i));
                return false;
            }
        }

        return true;
    }

    // 全局刷新
    protected override void Refresh()
    {
        for (int i = 0; i < _carPaths.Length; i++)
        {
            // Resetting puts routes into Hide, which AddDoubleCars requires when choosing a route
            // pair.
            _carPaths[i].Reset();
        }

        for (int i = 0; i < _carPaths2.Length; i++)
        {
            _carPaths2[i].Reset();
        }

        // The pool and active list are created only once, so cars built on earlier refreshes stay
        // pooled.
        if (_carPool == null)
        {
            _carPool = new Dictionary<string, GameObject>();
        }

        if (_activeCars == null)
        {
            _activeCars = new List<string>();
        }

        CreateCars();
    }

    // Update is called once per frame
    private void Update()
    {
        // 活动检查完成
        if (!_hasInit)
        {
            return;
        }

        if (_activeCars == null)
        {
            return;
        }

        // A new pair starts only after every active car has finished; while one car is still
        // driving, nothing is added.
        if (_activeCars.Count == 0)
        {
            AddDoubleCars();
        }
    }

    /// <summary>
    /// 创建新的car
    /// </summary>
    /// <returns></returns>
    private GameObject CreateNewCar()
    {
        // Names are tried in order, and the first one without a pooled object is instantiated, so
        // the pool holds at most one object per name. A name whose prefab cannot be instantiated
        // is logged, and the next name is tried.
        for (int i = 0; i < _objNames.Length; i++)
        {
            string objName = _objNames[i];

            // 还存在没加载过的Obj，加载进来
            if (!_carPool.ContainsKey(objName))
            {
                GameObject car = InstanceObj(objName);

                if (car == null)
                {
                    MTDebug.LogError(string.Format("汽车{0}找不到prefab！", objName));
                }
                else
                {
                    // The pool key becomes the object's name, which CarName returns and
                    // UnActivePath uses to find it in _activeCars.
                    car.name = objName;
                    car.transform.SetParent(transform);
                    _carPool.Add(objName, car);
                    return car;
                }
            }
        }

        MTDebug.LogError("There is no new car can be created!");

        return null;
    }

    /// <summary>
    /// 创建当前的路线点
    /// </summary>
    private void CreateCars()
    {
        // 创建两个车
        AddDoubleCars();
    }

    /// <summary>
    /// 创建新的两个车
    /// </summary>
    private void AddDoubleCars()
    {
        // 获取一个新的Obj
        string name0 = AddOneCar();
        // When only one car is free, the first name is added to _activeCars and is removed
        // again on this early return.
        string name2 = AddOneCar();

        // List.Remove returns false for an absent name, so removing an empty name here does
        // nothing.
        if (string.IsNullOrEmpty(name0) || string.IsNullOrEmpty(name2))
        {
            _activeCars.Remove(name0);
            _activeCars.Remove(name2);
            return;
        }

        List<int> validPathIndexs = new List<int>();

        // 本路线是可用的路线
        for (int i = 0; i < _carPaths.Length; i++)
        {
            // An index qualifies only when both of its routes are hidden and both pass IsActive,
            // so the two cars start together on the same pair.
            if (_carPaths[i].CurrentState == MapCarController.ActionState.Hide
                && _carPaths2[i].CurrentState == MapCarController.ActionState.Hide
                && _carPaths[i].IsActive() && _carPaths2[i].IsActive())
            {
                validPathIndexs.Add(i);
            }
        }

        if (validPathIndexs.Count == 0)
        {
            // The two names already added to _activeCars are removed, so Update retries on a
            // later frame.
            MTDebug.LogError("validPathIndexs's count is zero!");
            _activeCars.Remove(name0);
            _activeCars.Remove(name2);
            return;
        }

        // 随机选择一条路线
        int randomKey = QuabeRex.Actions.MTRandom.GetRandomInt(0, validPathIndexs.Count - 1);

        // 开始行驶
        _carPaths[validPathIndexs[randomKey]].StartMove(_carPool[name0], this);
        // The second car takes the route at the same index in _carPaths2 as the first car's route
        // in _carPaths.
        _carPaths2[validPathIndexs[randomKey]].StartMove(_carPool[name2], this);
    }

    /// <summary>
    /// 加入一车
    /// </summary>
    /// <returns>The one car.</returns>
    private string AddOneCar()
    {
        // 当前的obj都被加载出来了
        if (_carPool.Count >= _objNames.Length)
        {
            // 找到一个处于Hide的Obj
            Dictionary<string, GameObject>.Enumerator it = _carPool.GetEnumerator();
            // Once every name has an object, a free car is one whose name is not in _activeCars;
            // for example, with pool {A,B,C} and A active, either B or C is picked.
            List<string> hidingNames = new List<string>();
            while (it.MoveNext())
            {
                // 当前没有显示
                if (!_activeCars.Contains(it.Current.Key))
                {
                    hidingNames.Add(it.Current.Key);
                }
            }

            if (hidingNames.Count == 0)
            {
                // Every pooled car is driving, so no name is returned.
                return string.Empty;
            }

            // 随机选择一个出来
            int randomKey = QuabeRex.Actions.MTRandom.GetRandomInt(0, hidingNames.Count - 1);           
            string selectedKey = hidingNames[randomKey];

            _activeCars.Add(selectedKey);

            return selectedKey;
        }
        else
        {
            // 创建新的Obj来使用
            GameObject car = CreateNewCar();
            // Until every name is pooled, a fresh object is created rather than reusing an idle
            // one, and a failed creation returns an empty name.
            if (car == null)
            {
                return string.Empty;
            }

            _activeCars.Add(car.name);

            return car.name;
        }
    }

    /// <summary>
    /// 范围一条路线
    /// </summary>
    /// <param name="carController">Car controller.</param>
    public void UnActivePath(MapCarController carController)
    {
        if (carController == null || string.IsNullOrEmpty(carController.CarName))
        {
            return;
        }

        // Removing the last name empties the list, and the next Update starts a new pair.
        _activeCars.Remove(carController.CarName);
    }

    /// <summary>
    /// 自动挂载路径的引用
    /// </summary>
    [ContextMenu("自动挂上路径的引用")]
    public void AutoFindPathReference()
    {
        // Each child of this object is one route pair, whose children named "0" and "1" carry the
        // two controllers. A missing child stops the loop and leaves later entries null, which
        // CheckVaild then rejects.
        _carPaths = new MapCarController[transform.childCount];
        _carPaths2 = new MapCarController[transform.childCount];

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            Transform child0 = child.Find("0");
            if (child0 == null)
            {
                Debug.LogError(string.Format("child [{0}], has not child named '0'", child.name));
                return;
            }

            Transform child1 = child.Find("1");
            if (child1 == null)
            {
                Debug.LogError(string.Format("child [{0}], has not child named '1'", child.name));
                return;
            }

            _carPaths[i] = child0.GetComponent<MapCarController>();
            _carPaths2[i] = child1.GetComponent<MapCarController>();

            if (_carPaths[i] == null)
            {
                Debug.LogError(string.Format("child [{0}] 's child node 0 has add script 'MapCarController'", child.name));
            }
            else
            {
                _carPaths[i].AutoAddPathPoints();
            }

            if (_carPaths2[i] == null)
            {
                Debug.LogError(string.Format("child [{0}] 's child node 1 has add script 'MapCarController'", child.name));
            }
            else
            {
                _carPaths2[i].AutoAddPathPoints();
            }
        }
    }

    /// <summary>
    /// 强制刷新用于调试
    /// </summary>
    [ContextMenu("强制刷新")]
    public void ForceRefresh()
    {
        // Goes through the base class's activity-start handling with Undefined as the type.
        OnActivityStart(ActivityType.Undefined);
    }

    /// <summary>
    /// 暂停/开始
    /// </summary>
    [ContextMenu("强制切换路线的状态")]
    public void ForceChangePauseStatus()
    {
        // Each route's pause flag is toggled on its own, so routes that were already in different
        // pause states stay out of step.
        for (int i = 0; i < _carPaths.Length; i++)
        {
            _carPaths[i].ChangePause();
            _carPaths2[i].ChangePause();
        }
    }
}
