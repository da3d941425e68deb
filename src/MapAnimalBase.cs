/*
 * Runs one map animal on a timed state machine. SetState plays an animation or picks a
 * destination, then sets a countdown to that action's length. StateUpdate, called from Update,
 * counts the time down and calls RandomNextAction at zero to choose the next state. Pause status
 * is worked out again on environment, overlay and map-entry events, and the GameObject is hidden
 * while paused. CheckReference must pass before Init hooks up clicks and before Update does
 * anything. Controller must be set before the first Move, because a Move asks it for a new point.
 * Subclasses provide the animation calls and durations, and add per-frame work through
 * OnStateUpdate and OnStateChanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapAnimalBase : MonoBehaviour {
	public enum AnimalState
	{
		None,	//未开启或者无动作，只有在地图关卡开启之后的动画之后才用到

		Idle,
		Move,
		Click
	}
	
	//表示动物没有随意移动的条件，类似于点击动物 使动物表现对应的动作
	[SerializeField]
	protected GameObject _collider;
	[SerializeField]
	protected string[] _idleAnimNames;
	[SerializeField] 
	protected int _idleAnimMaxTimes = 5;
	[SerializeField] 
	protected int _idleAnimMinTimes;
	[SerializeField]
	protected bool _showInCutscene;
	[SerializeField]
	protected string[] _clickAnimName;
	[SerializeField]
	protected float _moveSpeed = 1;
	
	//动物在空闲点播放空闲动画的次数
	protected int _idleAnimNum;
	/// <summary>
	/// -1 means no idle animation is excluded. Move sets it back to -1, so the first idle after
	/// arriving can be any of them.
	/// </summary>
	protected int _lastIdleAnimIndex = -1;
	/// <summary>
	/// A unit vector set by UpdateAnimDir when a Move starts and read by OnStateUpdate on every
	/// Move frame.
	/// </summary>
	protected Vector3 _moveDir;
	private MapAnimalContorller _controller;
	protected AnimalState _currentState;
	/// <summary>
	/// The getter logs an error when the controller is unset, but it still returns null.
	/// </summary>
	public MapAnimalContorller Controller
	{
		get
		{
			if (_controller == null)
			{
				MTDebug.LogError("_controller is null!!");
			}
			return _controller;
		}
		set
		{
			_controller = value;
		}
	}
	
	
	protected virtual void PlayAnim(string name, bool isLoop)
	{}
	
	//返回对应下标动画的动画时间
	protected virtual float GetClickAnimDuration(int index)
	{ return 0f; }
	protected virtual float GetIdleAnimDuration(int index)
	{ return 0f; }

	/// <summary>
	/// _lastTotalTime is the current action's full length in seconds and _lastTime is the time
	/// left. SetState sets both, and StateUpdate counts _lastTime down.
	/// </summary>
	protected float _lastTotalTime;
	protected float _lastTime;
	/// <summary>
	/// The point the animal stands on or walks to. It stays busy so that GetNewPoint does not give
	/// it to another animal.
	/// </summary>
	protected MapAnimalPoint _nextPoint;
	
	
	//是否可以显示cutscene时候显示
	private bool ShowInCutcene()
	{
		if (HopEnvController.Current == null)
		{
			return false;
		}
		
		return _showInCutscene && HopEnvController.Current.Status == HopEnvStatus.Cutscene;
	}
	
	public virtual void CheckReference()
	{
		// Cleared first so that any failed check leaves Init and Update inactive.
		_checkFinished = false;
		
		if (_collider == null)
		{
			MTDebug.LogError("_collider is null!!");
			return;
		}
		if (_idleAnimNames.Length == 0)
		{
			MTDebug.LogError("_idleAnimNames's length is 0!!");
			return;
		}
		
		_checkFinished = true;
	}
	
	#region 
	public void SetState(AnimalState state)
	{
		//没有点击动画的状态不能设置
		if (state == AnimalState.Click
		    && _clickAnimName.Length == 0)
		{
			return;
		}
		
		_currentState = state;
		switch    (_currentState)
		{
			case AnimalState.Click:
			{
				//在空闲点
				_idleAnimNum = 0;

				//播放动作
				int index = QuabeRex.Actions.MTRandom.GetRandomInt(0, _clickAnimName.Length - 1);
				PlayAnim(_clickAnimName[index], true);
				_lastTotalTime = GetClickAnimDuration(index);
				break;
			}
			case AnimalState.Idle:
			{
				//需要播放的动画下标
				List<int> canRandomList = new List<int>();
				// Skipping the last index avoids playing the same idle twice in a row; with a
				// single idle name that name is repeated.
				for (int i = 0; i < _idleAnimNames.Length; i++)
				{
					// Example: three idle names with last index 1 leave candidates {0, 2}.
					if (i != _lastIdleAnimIndex || _idleAnimNames.Length == 1)
					{
						canRandomList.Add(i);
					}
				}
				// The list is empty only when there are no idle names. Then nothing plays and the
				// earlier _lastTotalTime is used again as the countdown.
				if (canRandomList.Count == 0)
				{
					MTDebug.LogError("canRandomList.Count is 0!!");
				}
				else
				{
					int index = QuabeRex.Actions.MTRandom.GetRandomInt(0, canRandomList.Count - 1);
					index = canRandomList[index];
					
					//在空闲点
					_idleAnimNum++;
					_lastIdleAnimIndex = index;
					
					//播放动作
					PlayAnim(_idleAnimNames[index], true);
					_lastTotalTime = GetIdleAnimDuration(index);
				}
				break;
			}
			case AnimalState.Move:
				//不在空闲点了
				_idleAnimNum = 0;	
				//取得目标点 去移动
				if (_nextPoint != null)
				{
					// The old point is released before asking for a new one. GetNewPoint also
					// skips lastPoint, so the animal never picks the point it already holds.
					_nextPoint.IsBusy = false;
				}
				_nextPoint = Controller.GetNewPoint(_nextPoint);
				_nextPoint.IsBusy = true;
				// The move lasts distance / speed. Example: 6 units at speed 2 gives 3 s, and
				// moving _moveSpeed per second along _moveDir for that long covers the distance.
				_lastTotalTime = (_nextPoint.Position - transform.position).magnitude / _moveSpeed;

				//设置动画的轴向
				UpdateAnimDir();
				
				//不随机空闲动作
				_lastIdleAnimIndex = -1;
				break;
			default:
				break;
		}
		
		// Every state change restarts the countdown from the full length, including a repeated
		// Idle.
		_lastTime = _lastTotalTime;
		
		//触发一次动画状态更新事件
		OnStateChanged();
	}

	//动画状态改变时触发---子类会覆盖改函数
	protected virtual void OnStateChanged()
	{
	}

	//子类会重写
	protected virtual void UpdateAnimDir()
	{
		// Worked out once, when the Move starts, so the animal walks in a straight line toward the
		// point.
		_moveDir = (_nextPoint.Position - transform.position).normalized;
	}
	#endregion 
	
	
	private void Awake()
	{
		// These three subscriptions match the three removals in OnDestroy, so keep the two lists
		// the same.
		QuabeRex.EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
		QuabeRex.EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
		QuabeRex.EventManager.RegisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnLoadingFinished);

		// Must run before Init, which returns early unless the check passed.
		CheckReference();
		
		UpdatePauseStatus();
		Init();
	}

	private void OnDestroy()
	{
		QuabeRex.EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
		QuabeRex.EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
		QuabeRex.EventManager.UnregisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnLoadingFinished);
	}

	private void OnHopEnvStatusChange(HopEnvStatus status)
	{
		UpdatePauseStatus();
	}
	private void OnUIBoxOverlayInfoChangedEvent()
	{
		UpdatePauseStatus();
	}


	private void UpdatePauseStatus()
	{
		if (HopEnvController.Current == null)
		{
			return;
		}

		// The animal is paused when the map scene is not active or an overlay box is shown. It is
		// also paused when the status is not Normal, is not an activity status, and no allowed
		// cutscene is running.
		_isPause = (!QuabeRex.Singleton<GameManager>.Instance.IsActiveMapScene()
				     || ((HopEnvController.Current.Status != HopEnvStatus.Normal 
						 && !HopEnvController.Current.IsActivityStatus
						 && !this.ShowInCutcene()) 
						   || UIBoxOverlay.HasBox()));
		
		// Deactivating the object stops Update entirely; the event handlers still run and
		// reactivate it when the pause was what hid it.
		if (_isPause)
		{
			// The flag is set only if this code hid an active object, so objects that were
			// disabled some other way are not turned on again when the pause ends.
			if (gameObject.activeSelf)
			{
				_hiddenByPause = true;
				gameObject.SetActive(false);
			}
		}
		else if (_hiddenByPause)
		{
			_hiddenByPause = false;
			gameObject.SetActive(true);
		}
	}
	private void OnLoadingFinished(bool changeScene)
	{
		UpdatePauseStatus();
	}
	
	private void Init()
	{
		if (!_checkFinished)
		{
			return;
		}

		// A press on the collider object switches the animal to the Click state.
		EventTriggerListener listener = EventTriggerListener.Get(_collider);
		listener.onDown += OnPointerDown;
	}
	
	//鼠标按下事件
	private void OnPointerDown(GameObject go)
	{
		//需要动画文件支持 点击播放一次
		SetState(AnimalState.Click);
	}
	
	//动物 随机选择移动 或者 动画 一旦 计时器为0  
	//状态转移图
	/*
	Click  随便
	Idle   Idle Move
	Move   Idle
	*/
	public virtual void RandomNextAction()
	{
		// While paused the state is left alone. The countdown stays at or below zero, so
		// StateUpdate calls this again on the first frame after the pause ends.
		if (_isPause)
		{
			return;
		}
		switch (_currentState)
		{
			case AnimalState.Idle:
				//动画播放超过最大次数--进行移动
				if (_idleAnimNum >= _idleAnimMaxTimes)
				{
					SetState(AnimalState.Move);
				}
				else if (_idleAnimMinTimes > 0 
				         && _idleAnimNum < _idleAnimMinTimes)
				{
					SetState(AnimalState.Idle);
				}
				else
				{
					// A result of 0 picks Move; any other result picks Idle.
					int value = QuabeRex.Actions.MTRandom.GetRandomInt(0, 1);
					if (value == 0)
					{
						SetState(AnimalState.Move);
					}
					else
					{
						SetState(AnimalState.Idle);
					}
				}
				break;
			case AnimalState.None:
			case AnimalState.Move:
			case AnimalState.Click:
				if (_idleAnimMinTimes > 0)
				{
					SetState(AnimalState.Idle);
				}
				else
				{
					int value = QuabeRex.Actions.MTRandom.GetRandomInt(0, 1);
					if (value == 0)
					{
						SetState(AnimalState.Move);
					}
					else
					{
						SetState(AnimalState.Idle);
					}
				}
				break;
		}
		
	}
	
	private void Update()
	{
		if (!_checkFinished)
		{
			return;
		}

		if (_isPause)
		{
			return;
		}
		StateUpdate();
	}
	
	//动物的位置初始化
	public void InitPos(MapAnimalPoint pos)
	{
		// Marks the start point busy and snaps the animal to it. The state and timer are left for
		// RandomNextAction to set.
		_nextPoint = pos;
		_nextPoint.IsBusy = true;
		transform.position = pos.Position;	
	}
	
	//状态逻辑
	public void StateUpdate()
	{
		if (!_checkFinished)
		{
			return;
		}

		// On the frame the countdown ends, the next action is chosen and OnStateUpdate is skipped.
		_lastTime -= Time.deltaTime;
		if (_lastTime <= 0)
		{
			RandomNextAction();
			return;
		}
		
		OnStateUpdate();//这里有两种逻辑需要使用，１是移动，２是播放与动画相关的特性（特殊特性在子类）
	}
	
	protected virtual void OnStateUpdate()
	{
		switch (_currentState)
		{
			case AnimalState.Idle:
				break;
			case AnimalState.Move:
				transform.position += _moveSpeed * _moveDir * Time.deltaTime;
				break;
			case AnimalState.Click:
				break;
			default:
				break;
		}
	}

	protected bool _checkFinished;
	protected bool _isPause;
	private bool _hiddenByPause;
}
