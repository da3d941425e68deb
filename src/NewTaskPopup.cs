/*
 * Queues task ids from new-task events and, once asked to show, plays them as a staggered batch of
 * pooled popup items. Awake builds the pool from the serialized item plus maxCount-1 clones. After
 * a show request, Update counts down a half-second delay while no overlay box is open and no
 * blocking cutscene runs, then calls BeginShow. BeginShow hands out up to one id per item and
 * later polls until all items are hidden. HideAll clears the queue and flags. It also runs on
 * editor status, on the bound model key, and when a task cutscene ends with nothing queued.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;

public class NewTaskPopup : MonoBehaviour {
	public const string HIDE_NEW_TASK_POPUP = "HIDE_NEW_TASK_POPUP";
	[SerializeField]
	private NewTaskPopupItem _itemPrefab;
	public int maxCount;

	public List<NewTaskPopupItem> itemsAll = new List<NewTaskPopupItem> ();
	/// <summary>
	/// Seconds left before a batch starts. It drops below zero once the batch begins, and Update
	/// relies on that to tell "waiting" from "already showing".
	/// </summary>
	private float _waitBeforeShow = DEFAULT_WAIT_TIME;
	private const float DEFAULT_WAIT_TIME = 0.5f;
	public int showCount = 1;

	/// <summary>
	/// Ids queued since the last HideAll; only the first itemsAll.Count are shown, and the rest are
	/// dropped when HideAll clears the list.
	/// </summary>
	List<string> _neadToShowTaskIds = new List<string>();

	/// <summary>
	/// True from the start of a batch until HideAll. It makes BeginShow poll the running batch
	/// instead of assigning ids again.
	/// </summary>
	private bool showing = false;

	/// <summary>
	/// Number of blocking cutscenes in progress, raised on start and lowered on finish for the same
	/// start types.
	/// </summary>
	public int cutSceneCount = 0;

	private bool _pleaseShow = false;
	/// <summary>
	/// Setting true restarts the delay at 0.5 s; setting false leaves the timer as is.
	/// </summary>
	public bool pleaseShow{
		get{
			return _pleaseShow;
		}set{
			_pleaseShow = value;
			if(_pleaseShow){
				_waitBeforeShow = DEFAULT_WAIT_TIME;
			}
		}
	}

	#region EventHander

	/// <summary>
	/// Only cutscenes started by a task trigger showing. Queued ids request a show, and an empty
	/// queue resets everything.
	/// </summary>
	public void OnCutsceneFinished(CinemaDirector.Cutscene cutscene , CutsceneStartType startType){
		if (CutsceneStartType.Block.Has (startType)) {
			cutSceneCount--;
		}
		if (startType == CutsceneStartType.Task) {
			if(_neadToShowTaskIds.Count > 0){
				pleaseShow = true;
			}else{
				HideAll();
			}
		}
	}

	public void OnCutsceneStart(CinemaDirector.Cutscene cutscene , CutsceneStartType startType){
		if (CutsceneStartType.Block.Has (startType)) {
			cutSceneCount++;
		}
	}


	/// <summary>
	/// Marks the user flag so Update does not hide the batch. The id itself waits until something
	/// sets pleaseShow.
	/// </summary>
	public void NewTaskComming(string id){
		GameManager.Instance.User.NewTaskAvailable = true;
		_neadToShowTaskIds.Add (id);
	}

	void OnDestroy ()
	{
		EventManager.UnregisterEvent<string> (TaskInfo.NewTaskEvent, NewTaskComming);
		EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
		EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
		EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
		ModelBinder<string>.Unbind(HIDE_NEW_TASK_POPUP, HideAll);
	}

	void Awake(){
		EventManager.RegisterEvent<string> (TaskInfo.NewTaskEvent, NewTaskComming);
		EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType> (CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
		EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType> (CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
		EventManager.RegisterEvent<HopEnvStatus > (HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
		ModelBinder<string>.Bind (HIDE_NEW_TASK_POPUP, HideAll);

		// The serialized item is the first pool entry, so maxCount of 0 or 1 still yields one
		// item.
		_itemPrefab.SetState (NewTaskPopupItem.State.Hide);
		_itemPrefab.container = this;
		itemsAll.Add (_itemPrefab);
		for (int i = 1; i < maxCount; i++) {
			NewTaskPopupItem obj = Object.Instantiate(_itemPrefab);
			obj.transform.SetParent(this.transform);
			obj.transform.localScale = _itemPrefab.transform.localScale;
			obj.transform.localPosition = _itemPrefab.transform.localPosition;
			obj.transform.localRotation = _itemPrefab.transform.localRotation;
			obj.name = "item" + (i+1);
			obj.container = this;
			itemsAll.Add(obj);
			// Each clone moves to the first child slot, so with maxCount 3 the children start
			// item3, item2.
			obj.transform.SetAsFirstSibling();
		}
	}

	public void OnHopEnvStatusChanged(HopEnvStatus status){
		if (status == HopEnvStatus.Editer) {
			HideAll ();
		}
	}

    void Update(){
		if (!pleaseShow) {
			return;
		}
		if (!GameManager.Instance.User.NewTaskAvailable) {
			HideAll();
			return;
		}
		// Before the batch starts, an open box only restarts the wait. Once the countdown is at or
		// below zero (batch running), it hides everything.
		if (UIBoxOverlay.HasBox ()) {
			if (_waitBeforeShow <= 0f) {
				HideAll ();
			} else {
				_waitBeforeShow = DEFAULT_WAIT_TIME;
			}
			return;
		}
		if (cutSceneCount > 0) {
			if (_waitBeforeShow <= 0f) {
				HideAll ();
			} else {
				_waitBeforeShow = DEFAULT_WAIT_TIME;
			}
			return;
		}
		// pleaseShow stays true after BeginShow, so this keeps calling BeginShow every frame to
		// poll the batch until HideAll.
		_waitBeforeShow -= Time.deltaTime;
		if (_waitBeforeShow > 0) {
			return;
		}
		BeginShow ();
	}

	void BeginShow(){
		if (showing) {
			for (int i = 0; i < itemsAll.Count; i++) {
				if (itemsAll [i].TestState (NewTaskPopupItem.State.Show) || itemsAll [i].TestState (NewTaskPopupItem.State.Waiting)) {
					return;
				}
			}
			// The batch has finished and hidden on its own; reset so later tasks can show.
			HideAll ();
			return;
		}
		showing = true;
		if (_neadToShowTaskIds.Count == 0) {
			HideAll ();
			return;
		}
		for(int i = 0; i < _neadToShowTaskIds.Count && i < itemsAll.Count; i++) {
			string taskId = _neadToShowTaskIds [i];
			NewTaskPopupItem item = itemsAll [i];
			item.SetIcon (taskId);
			item.SetShowTime (1.3f);
			// Stagger of 2 × 0.75 × i = 1.5 s per index: items start at 0, 1.5 and 3.0 s. Each
			// shows for 1.3 s, so consecutive items do not overlap.
			item.SetWaitingTime (NewTaskPopupItem.SHOW_TIME * 0.75f * i);
			item.SetState (NewTaskPopupItem.State.Waiting);
		}
	}

	public void HideAll(){
		pleaseShow = false;
		showing = false;
		_neadToShowTaskIds.Clear ();
		for (int i = 0; i < itemsAll.Count; i++) {
			NewTaskPopupItem item = itemsAll[i];
			// Only visible or pending items get the slide-out; hidden ones are left untouched.
			if(item.TestState(NewTaskPopupItem.State.Show) || item.TestState(NewTaskPopupItem.State.Waiting)){
				item.SetState(NewTaskPopupItem.State.Hide);
			}
		}
	}
	#endregion
}
