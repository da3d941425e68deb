/*
 * Places a random number of parked cars on randomly ordered park points at each refresh, with
 * their wheels stopped. The count lies between _minCarNum and _maxCarNum, which CheckVaild keeps
 * ordered, non-negative and no larger than the number of park points. Each car is a new prefab
 * instance of a randomly chosen name, appended to a list kept per name.
 */
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// Map car park manager.
/// </summary>
public class MapCarParkManager : MapAutoDownloadObjManagerBase
{
    // 停车点
    [SerializeField]
    private Transform[] _parkPoints;

    // 最小停靠数量
    [SerializeField]
    private int _minCarNum = 1;

    // 最大停靠数量
    [SerializeField]
    private int _maxCarNum = 2;
    
    // 汽车池
    private Dictionary<string, List<GameObject>> _carPool;

    protected override void Refresh()
    {
        // A count of zero is possible when _minCarNum is 0, and it places no cars.
        int num = QuabeRex.Actions.MTRandom.GetRandomInt(_minCarNum, _maxCarNum);
        if (num == 0)
        {
            return;
        }

        // Car i takes entry i of the array returned by GetRandomArray.
        Transform[] parkPoints = QuabeRex.Actions.MTRandom.GetRandomArray(_parkPoints);

        for (int i = 0; i < num; i++)
        {
            var obj = CreateNewCar();

            if (obj != null)
            {
                obj.transform.position = parkPoints[i].position;
                obj.transform.rotation = parkPoints[i].rotation;

                // 设置为不旋转
                MapCarObject mapCarObject = obj.GetComponent<MapCarObject>();
                if (mapCarObject != null)
                {
                    // Parked cars have every wheel paused so that they do not spin.
                    mapCarObject.SetWheelRotate(false);
                }
            }
        }
    }

    /// <summary>
    /// 检查数据合法性
    /// </summary>
    /// <returns></returns>
    protected override bool CheckVaild()
    {
        if (!base.CheckVaild())
        {
            return false;
        }

        if (_maxCarNum < _minCarNum)
        {
            MTDebug.LogError(string.Format("[MapCarParkManager]最大数量{0}小于最小数量{1}", _maxCarNum, _minCarNum));
            return false;
        }

        if (_minCarNum < 0)
        {
            MTDebug.LogError(string.Format("[MapCarParkManager]最小数量{0}小于0", _minCarNum));
            return false;
        }

        // This keeps _maxCarNum no larger than the number of park points that the placement loop
        // indexes.
        if (_maxCarNum > _parkPoints.Length)
        {
            MTDebug.LogError(string.Format("[MapCarParkManager]最大数量{0}大于停车点的数量{1}", _maxCarNum, _parkPoints.Length));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Overridden with an empty body, so an activity start does no work in this manager.
    /// </summary>
    protected override void OnActivityStart(ActivityType type)
    {
    }

    /// <summary>
    /// 创建新的car
    /// </summary>
    /// <returns>The new car.</returns>
    private GameObject CreateNewCar()
    {
        if (_carPool == null)
        {
            _carPool = new Dictionary<string, List<GameObject>>();
        }

        // Any name may be picked, repeats included; each call creates a new object and appends it
        // to the list under its name.
        int index = QuabeRex.Actions.MTRandom.GetRandomInt(0, _objNames.Length - 1);
        string objName = _objNames[index];

        GameObject car = AssetUtility.InstantiatePrefab(string.Format("Assets/Art/AbResources/HopEnv/Pedestrian/{0}.prefab", objName), true, true, true);

        if (car == null)
        {
            MTDebug.LogError("There is no new car can be created!");
            return null;
        }

        car.name = objName;

        car.transform.SetParent(transform);

        // 创建一个可复用的Obj
        if (!_carPool.ContainsKey(objName))
        {
            _carPool.Add(objName, new List<GameObject>());
        }

        _carPool[objName].Add(car);

        return car;
    }
}
