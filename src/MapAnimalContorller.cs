/*
 * Turns a template animal into _animalNum clones, each placed on a different random point built
 * from the children of _animPointHold. Each clone is then given its first action. The controller
 * also hands out free points to moving animals through GetNewPoint. When _activeTask is set but
 * not active, the template is hidden and setup waits for a task-finished event.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Actions;

public class MapAnimalContorller : MonoBehaviour
{
    [SerializeField]
    private MapAnimalBase _animal;
    [SerializeField]
    private int _animalNum;
	
    //_animPointHold下有很多子节点 包含位置点和方向  
    [SerializeField]
    private Transform _animPointHold;


	[SerializeField] private string _activeTask;
	
    //所有的闲置点
    private MapAnimalPoint[] _animPoints;

    //存储所生成的动物控制器
    private List<MapAnimalBase> _mapAnimals;

	private bool _hasInit;

	void Awake()
	{
		QuabeRex.EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
		
		if (!string.IsNullOrEmpty(_activeTask) && !MapManager.Current.User.IsActive(_activeTask))
		{
			if (_animal != null)
			{
				_animal.gameObject.SetActive(false);
			}
			return;
		}
		
		InitAnimStateAndPos();
	}
	void OnDestroy()
	{
		QuabeRex.EventManager.UnregisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
	}

	private void OnTaskFinished(string task)
	{
		// Any finished task starts the deferred setup, because the task name is not checked.
		// _hasInit makes it run only once.
		if (!_hasInit)
		{
			InitAnimStateAndPos();		
		}
	}

	private void InitAnimStateAndPos()
	{
		// Set before validation, so a setup that fails is not tried again on later events.
		_hasInit = true;

		//读取所有的点
		int num = _animPointHold.childCount;
		// There must be more points than animals, so that a moving animal always has a free point
		// besides its own. Example: 3 animals need at least 4 points.
		if (num <= _animalNum)
		{
			MTDebug.LogError("动物闲置点数量不多于动物数量！！");
			return;
		}
		_animPoints = new MapAnimalPoint[num];
		for (int i = 0; i < num; i++)
		{
			Transform trans = _animPointHold.GetChild(i);
			_animPoints[i] = new MapAnimalPoint(trans);
		}
		
		//实例化对象
		if (_animal == null)
		{
			MTDebug.LogError("_animal is null!!");
			return;
		}
		
		//随机取得动物的下标
		List<int> rs = new List<int>();
		for (int i = 0; i < _animPoints.Length; i++)
		{
			rs.Add(i);
		}
		
		// The template is hidden before cloning, so clones start inactive. Their Awake runs only
		// at SetActive(true), which is before Controller is assigned.
		_animal.gameObject.SetActive(false);
		_mapAnimals = new List<MapAnimalBase>();
		for (int i = 0; i < _animalNum; i++)
		{
			//实例化对象
			GameObject go = Instantiate(_animal.gameObject);
			if (go !=  null)
			{
				go.SetActive(true);
				go.transform.SetParent(_animal.transform.parent);
				MapAnimalBase baseAnimal = go.GetComponent<MapAnimalBase>();
				if (baseAnimal != null)
				{
					_mapAnimals.Add(baseAnimal);
					
					//分配动物上的状态 + 位置
					int index = MTRandom.GetRandomInt(0, rs.Count - 1);
					baseAnimal.InitPos(_animPoints[rs[index]]);
					baseAnimal.Controller = this;
					rs.RemoveAt(index);
				}

			}
		}
		
		//第一个动作完成之后 开始播放动作
		for (int i = 0; i < _mapAnimals.Count; i++)
		{
			// Each animal starts in None, so this sends it into its first Idle or Move.
			_mapAnimals[i].RandomNextAction();
		}
	}
	
	/// <summary>
	/// Returns a random point that is not busy and is not lastPoint. Marking it busy is left to the
	/// caller.
	/// </summary>
	public MapAnimalPoint GetNewPoint(MapAnimalPoint lastPoint)
	{
		List<MapAnimalPoint> result = new List<MapAnimalPoint>();
		
		for (int i = 0; i < _animPoints.Length; i++)
		{
			if (_animPoints[i].IsBusy || _animPoints[i] == lastPoint)
			{
				continue;
			}
			result.Add(_animPoints[i]);
		}
		
		int index = MTRandom.GetRandomInt(0, result.Count - 1);
		return result[index];
	}
	
}
