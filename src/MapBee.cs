/*
 * Moves a bee between fly points chosen by a MapAnimalArea. Init places the bee and starts it
 * either hovering or flying. Step, which something else must call each frame, counts down rest
 * time and calls Fly when it runs out. A click or a Player trigger also starts a flight while the
 * bee rests. Fly runs a move action to a random spot near a new point. FlyFinish then chooses Idle
 * on idle points and FlyIdle elsewhere. CheckPositon reports the flight target, not the current
 * position.
 */
using UnityEngine;
using UnityEngine.Rendering;
using QuabeRex.Actions;
using Spine.Unity;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class MapBee : MapSortingOrderItem
{
	public enum BeeState
	{
		Idle,
		Fly,
		FlyIdle
	}
		
	public static string IdelAnim = "tingzhi";
	
	public static string[] FlyPathes = new string[] { "Butterfly_Glide_2d"};
	
	public static string FlyAnim = "fei";
	public static float FlyIdleMinTime = 3;
	public static float FlyIdelMaxTime = 6;
	//1s对应的fly时间
	public static float FlyTimeRate = 1; 
	//1s对应的时间
	public static float[] FlyTimeRates = new float[] {0.5f};
	
	//飞行的最小距离和最小时间
	public static float[] FlyPathMinRates = new float[] {0.3f}; 
	public static float[] FlyPathMaxRates = new float[] {1.2f}; 

	
	private BeeState _currState;
	public BeeState CurrState
	{
		get { return _currState; }
		set
		{
			// Both rest states draw a new rest time between FlyIdleMinTime and FlyIdelMaxTime. Fly
			// sets no timer, because FlyFinish ends it.
			_currState = value;
			switch (_currState)
			{
			case BeeState.FlyIdle:
				PlayAnim(FlyAnim);
				_flyRemainTime = MTRandom.GetRandomFloat(FlyIdleMinTime, FlyIdelMaxTime);
					break;
			case BeeState.Fly:
				PlayAnim(FlyAnim);
				break;
			case BeeState.Idle:
				PlayAnim(IdelAnim);
				_flyRemainTime = MTRandom.GetRandomFloat(FlyIdleMinTime, FlyIdelMaxTime);
				break;
			}
		}
	}
	
	



	private float _flyRemainTime;
	
	private SortingGroup _sortingGroup;
	private SkeletonAnimation _skeletonAnimation;
	
	private MapBeeFlyPoint _currPoint;
	private Vector3 _groudPosition;
	private Vector3 _flyPosition;

	private MapAnimalArea _mapAnimalArea;

	
	public override Vector3 CheckPositon()
	{
		return _groudPosition;
	}
	public override void SetOrder(int order)
	{
		_sortingGroup.sortingOrder = order;
	}

	public void Init(MapAnimalArea mapAnimalArea)
	{
		_mapAnimalArea = mapAnimalArea;
		
		// Each call adds another SortingGroup component.
		_sortingGroup = gameObject.AddComponent<SortingGroup>();
		_skeletonAnimation = gameObject.GetComponentInChildren<SkeletonAnimation>();
		
		EventTriggerListener listener = EventTriggerListener.Get(gameObject);
		listener.onDown += OnPointerDown;

		// On the first call _currPoint is still null, and it is passed as the point to avoid.
		_currPoint = _mapAnimalArea.GetRandomMapBeePoint(_currPoint);
		_groudPosition = _currPoint.GetRandomPosition();
		transform.position = _groudPosition;
		
		// Tilts the sprite to one side at random and mirrors it when it leans the other way.
		int rate = MTRandom.GetRandomInt(0, 1);
		if (rate == 0)
		{
			_skeletonAnimation.transform.localRotation = Quaternion.Euler(0,0,-75);
			_skeletonAnimation.transform.localScale = new Vector3(1, 1, 1);
		}
		else
		{
			_skeletonAnimation.transform.localRotation = Quaternion.Euler(0,0,75);
			_skeletonAnimation.transform.localScale = new Vector3(-1, 1, 1);
		}

		if (_currPoint.isIdlePoint)
		{
			CurrState = BeeState.FlyIdle;
		}
		else
		{
			Fly();
		}
	}
	
	public void Step()
	{
		if (gameObject.activeSelf)
		{
			UpdateOrder();
		}

		switch (CurrState)
		{
			case BeeState.Idle:
			case BeeState.FlyIdle:
				// Fly is ended by FlyFinish, not by this countdown.
				if (_flyRemainTime > 0)
				{
					_flyRemainTime -= Time.deltaTime;
				}
				else
				{
					Fly();
				}
				break;
			case BeeState.Fly:
				break;
		}
	}
	

	
	
	public bool IsIdel()
	{
		return CurrState == BeeState.FlyIdle || CurrState == BeeState.Idle;
	}
	
	//每次碰撞的到最近的点之后 随机方位--距离--时间
	private void OnPointerDown(GameObject obj)
	{
		if (IsIdel())
		{
			Fly();
		}
	}
	private void OnTriggerEnter(Collider other)
	{
		if (IsIdel())
		{
			if (other.tag.CompareTo("Player")==0)
			{
				Fly();
			}
		}
	}

	private void PlayAnim(string anim)
	{
		_skeletonAnimation.AnimationState.SetAnimation(0, anim, true);
		
	}
	

	private void Fly()
	{
		CurrState = BeeState.Fly;

		_currPoint = _mapAnimalArea.GetRandomMapBeePoint(_currPoint);
		_groudPosition = _currPoint.GetRandomPosition();
		// Flight time grows with distance. Example: 2 units at rate 1 takes 2 s.
		float duration = FlyTimeRate * (_groudPosition - transform.position).magnitude; 

		gameObject.RunActions(new MTEaseSineInOut(new MTMoveTo(duration, _groudPosition)), 
		                           new MTDelayTime(duration), 
		                           new MTCallFunc(() => {
			                           FlyFinish();
		                           }));
		
	}
	
	private void FlyFinish()
	{
		if (_currPoint.isIdlePoint)
		{
			CurrState = BeeState.Idle;			
		}
		else
		{
			CurrState = BeeState.FlyIdle;			
		}
	}
	
	private void OnDestroy()
	{
		// Stops the actions that Fly started on this object.
		gameObject.StopAllActions();
	}
}
