/*
 * Queues Func<bool> tasks per map in a lazily created singleton and, as an IOrderAction, runs at
 * most one task per Execute call. Tasks for the player's current map run first-in first-out, and a
 * map's entry is dropped once its list empties. When tasks remain only for other maps, Execute
 * starts a loading transition to whichever map the dictionary enumerates first and returns true
 * without running a task. With nothing queued it returns false.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 每次执行1个任务
/// </summary>
public class CrossMapTaskManager : IOrderAction {

    private static CrossMapTaskManager _instance;
    private Dictionary<MapType, List<Func<bool>>> _tasks;

    private CrossMapTaskManager() {
        _tasks = new Dictionary<MapType, List<Func<bool>>>();
    }

    public static CrossMapTaskManager Instance {
        get {
            if (_instance == null) {
                _instance = new CrossMapTaskManager();
            }
            return _instance;
        }
    }

    public void AddTask(MapType map, Func<bool> task) {
        List<Func<bool>> mapTask = null;
        if (!_tasks.TryGetValue(map, out mapTask)) {
            mapTask = new List<Func<bool>>();
            _tasks.Add(map, mapTask);
        }
        mapTask.Add(task);
    }
        
    //实现IOrderAction
    public IOrderActionType CurrOrderActionType() {
        return IOrderActionType.CrossMapTask;
    }

    //实现IOrderAction
    public bool Execute() {
        if (_tasks.Count > 0) {
            var map = QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap;
            List<Func<bool>> mapTask = null;
            if (!_tasks.TryGetValue(map, out mapTask)) {
                var e = _tasks.GetEnumerator();
                e.MoveNext();
                var turnMap = e.Current.Key;
                HopEnvController.Current.GotoMapWithLoadingAnim(null, turnMap, HopEnvStatus.None, HopEnvStatus.None);
                return true;
            }
            // The task is dequeued before it runs, so a false result does not put it back.
            var func = mapTask[0];
            mapTask.RemoveAt(0);
            if (mapTask.Count == 0) {
                _tasks.Remove(map);
            }
            return func();
        }
        return false;
    }
}
