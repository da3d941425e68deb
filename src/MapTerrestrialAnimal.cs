/*
 * Drives a Spine-animated animal that walks along one of several point paths on the map. It starts
 * hidden for 1 or 2 seconds, counted down by Step. Then it takes the path whose camera position is
 * nearest the map camera, wears a random skin at the path's first point, and walks out point by
 * point and back. Each leg is a timed move whose finish callback hides the animal, starts the next
 * leg, or rolls for an idle animation, and each completed idle loop rolls again. A map-enter event
 * resets it to hidden.
 */
using System;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Actions;
using Spine.Unity;
using Spine;
using UnityEngine.Rendering;

public class MapTerrestrialAnimal : MapSortingOrderItem
{
	public bool needHide = true;

	public MapTerrestrialPath[] pathes;

	public float moveSpeed;

	public string[] skins;

	public string[] idelAnims;

	public string upMoveAnim;

	public string downMoveAnin;

	/// <summary>
	/// Percent chance to idle at a point: each idle lowers it by 10, and each finished leg resets
	/// it to 70.
	/// </summary>
	private int _idleRate = 70;
	private MapTerrestrialPath _currPath;
	private bool _outMove;
	private bool _quicklyMove;
	private int _targetPointIndex;
	private MTSpeedState _moveActionState;
	private float _hideTimeLeft;
	private SortingGroup _sortingGroup;
	private SkeletonAnimation _skeletonAnimation;

	public override Vector3 CheckPositon()
	{
		return transform.position;
	}

	public override void SetOrder(int order)
	{
		_sortingGroup.sortingOrder = order;
	}

	public bool IsHide{
		get{
			return _hideTimeLeft > 0f;
		}
	}

	// Use this for initialization
	void Start ()
	{
		// The added sorting group lets SetOrder move the whole skeleton's draw order at once.
		_sortingGroup = gameObject.AddComponent<SortingGroup>();

		_skeletonAnimation = gameObject.GetComponentInChildren<SkeletonAnimation>();
		_skeletonAnimation.AnimationState.Complete += OnComplete;

		var eventTriggerListener = EventTriggerListener.Get(gameObject);
		eventTriggerListener.onDown += OnPointerDown;

		HideAction();

		EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnMapLoaded);
	}

	void OnMapLoaded(bool changeScene)
	{
		        gameObject.StopAllActions();
		        HideAction();
	}

	void OnDestroy()
	{
		        gameObject.StopAllActions();
		        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnMapLoaded);
	}

	void OnPointerDown(GameObject obj)
	{
		// Taps while hidden do nothing. With needHide, a tap turns the walk back toward the start
		// at double speed. Otherwise a tap only starts a move when none is running.
		if(IsHide == false)
		{
			if (needHide)
			{
				_outMove = false;
				_quicklyMove = true;
			} else if (_moveActionState != null)
			{
			    return;
			}

			if (_moveActionState != null)
			{
				_moveActionState.Speed = 2;
				_skeletonAnimation.AnimationState.TimeScale = 2;
			}else{
				MoveAction();
			}
		}
	}

	void OnComplete(TrackEntry trackEntry)
	{
		// Only an idle animation that completes while no move is running triggers the next roll;
		// looping move animations are ignored here.
		foreach (var idelAnim in idelAnims)
		{
			if (trackEntry.Animation.Name.CompareTo(idelAnim) == 0)
			{
				if (_moveActionState == null)
				{
					PointRandomAction();
				}
				break;
			}
		}
	}

	void HideAction()
	{
		// The int overload of Range excludes the maximum, so the hide lasts 1 or 2 seconds.
		_hideTimeLeft = UnityEngine.Random.Range(1, 3);
		gameObject.SetActive(false);
	}

	void OutAction()
	{
		        if (MapManager.Current == null)
		            return;

		// A negative value marks the animal as visible, since IsHide only checks for a positive
		// time.
		_hideTimeLeft = -1f;
		gameObject.SetActive(true);
		_skeletonAnimation.Skeleton.SetSkin(StringUtil.GetRandomValue(skins));

		_outMove = true;
		_quicklyMove = false;
		_targetPointIndex = 0;

		var distance = float.MaxValue;
		var camPos = MapManager.Current.mapCamera.camera.transform.localPosition;
		foreach (var path in pathes)
		{
			// Squared x/y distance ranks paths the same as true distance, and z is ignored.
			var tempDistance = new Vector2(camPos.x - path.cameraPos.x, camPos.y - path.cameraPos.y).sqrMagnitude;
			if (tempDistance < distance)
			{
				distance = tempDistance;
				_currPath = path;
			}
		}

		transform.position = _currPath.points[0].GetPos();

		MoveAction();
	}

	void MoveAction()
	{
		if (_currPath == null)
		{
			Tracker.Instance.TrackTechLog("MapTerrestrialAnimal : _currPath == null");
			return;
		}

		if (MapManager.Current == null)
		{
			Tracker.Instance.TrackTechLog("MapTerrestrialAnimal : MapManager.Current == null");
			return;
		}

		if (_skeletonAnimation == null || _skeletonAnimation.AnimationState == null)
		{
			Tracker.Instance.TrackTechLog("MapTerrestrialAnimal : _skeletonAnimation == null or AnimationState == null");
			return;
		}

		// Reaching the last point turns the walk back. Without needHide, arriving at index 0 is
		// replaced by index 1 and outward travel, so point 0 is never revisited.
		if (_targetPointIndex == _currPath.points.Length - 1)
		{
			_outMove = false;
		}

		if (_outMove)
		{
			_targetPointIndex += 1;
		}else{
			_targetPointIndex -= 1;
			if (_targetPointIndex == 0 && !needHide)
			{
				_targetPointIndex += 1;
				_outMove = true;
			}
		}

		if (_targetPointIndex < 0 || _targetPointIndex > _currPath.points.Length - 1)
		{
			Tracker.Instance.TrackTechLog(string.Format("MapTerrestrialAnimal : _targetPointIndex is out of range. _targetPointIndex : {0}, _currPath.points.Length : {1}", _targetPointIndex, _currPath.points.Length));
			return;
		}

		var targetPoint = _currPath.points[_targetPointIndex];
		if (targetPoint == null)
		{
			Tracker.Instance.TrackTechLog(string.Format("MapTerrestrialAnimal : _currPath.points[{0}], GameObject's Name : {1}", _targetPointIndex, name));
			return;
		}
		
		var targetPos = targetPoint.GetPos();
		var currPos = transform.position;
		// Squared distance over moveSpeed: a 4-unit leg at moveSpeed 2 takes 16 / 2 = 8 seconds,
		// halved by the quick-move speed factor.
		var duration = (targetPos-currPos).sqrMagnitude / moveSpeed;

		_moveActionState = (MTSpeedState)(gameObject.RunAction(new MTSpeed(new MTSequence(new MTMoveTo(duration, targetPos, true), new MTCallFunc(MoveActionFinish)), _quicklyMove?2:1))); 

		var targetWorldPos = MapManager.Current.mapCamera.WorldToCameraPoint(targetPos);
		var currWorldPos = MapManager.Current.mapCamera.WorldToCameraPoint(currPos);

		// The animation time scale matches the move's speed factor, so walking frames keep pace
		// with the movement.
		_skeletonAnimation.AnimationState.TimeScale = _quicklyMove?2:1;

		// Direction is judged in camera space: moving right mirrors the skeleton on x, and moving
		// up plays the up animation.
		if (targetWorldPos.x > currWorldPos.x)
		{
			_skeletonAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
		}else{
			_skeletonAnimation.transform.localScale = Vector3.one;
		}

		if (targetWorldPos.y > currWorldPos.y)
		{
			PlayAnim(upMoveAnim);
		}else{
			PlayAnim(downMoveAnin);
		}
	}

	void MoveActionFinish()
	{
		_moveActionState = null;
		// Outside the map scene the chain stops here, leaving no move running until a tap or a
		// reset.
		if (GameManager.Instance.IsActiveMapScene() == false ) {
			return;
		}
		_idleRate = 70;

		// Index 0 with needHide means the walk is back at the start, so it hides again. Quick
		// moves and points not marked for idling go straight to the next leg.
		if (_targetPointIndex == 0 && needHide)//end
		{
			HideAction();
		}else if (_quicklyMove || !_currPath.points[_targetPointIndex].canIdel)
		{
			MoveAction();
		}else{
			PointRandomAction();
		}

	}

	void PointRandomAction()
	{
		// With _idleRate at 70, the first roll idles 70% of the time, the next 60%, and so on
		// until a move is chosen.
		var roll = UnityEngine.Random.Range(0, 100);
		if (roll < _idleRate)
		{
			_idleRate -= 10;
			if (UnityEngine.Random.Range(0, 100) < 50)
			{
				_skeletonAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
			}else{
				_skeletonAnimation.transform.localScale = Vector3.one;
			}
			PlayAnim(StringUtil.GetRandomValue(idelAnims));
		}else{
			MoveAction();
		}
	}

	void PlayAnim(string anim)
	{
		_skeletonAnimation.AnimationState.SetAnimation(0, anim, true);
	}

	public void PauseOrResume(bool pause)
	{
		if (pause)
		{
			gameObject.SetActive(false); 
		}else{
			// Resuming shows the animal only if its hide timer has run out.
			gameObject.SetActive(!IsHide);
		}
	}


	public void Step()
	{
		if (IsHide)
		{
			// Step is expected once per frame, so this counts the hide time down in seconds; when
			// it reaches zero or below, the animal comes out.
			_hideTimeLeft -= Time.deltaTime;
			if (!IsHide)
			{
				OutAction();
			}
		}else if (_moveActionState != null)
		{
			UpdateOrder();
		}
	}
}
