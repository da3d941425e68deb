/*
 * Drives one pooled popup slot with a three-state timer. NewTaskPopup sets the show and waiting
 * times before switching the item to Waiting. Update accumulates time in the current state, moving
 * Waiting to Show after the waiting time and Show to Hide after the show time. Each state change
 * resets the clock and restarts the matching animator state from its start. Clicking the item
 * hides the whole batch, clears the user's new-task flag and may switch the environment to task
 * mode.
 */
using UnityEngine;
using System.Collections;
using QuabeRex;
using UnityEngine.UI;

public class NewTaskPopupItem : MonoBehaviour {
	#region kind of const
	public const float SHOW_TIME = 2;

	private const float SLIDE_DOWN_LENGTH = -240f;

	private const string ANIMATION_NAME_STILL = "STILL";

	private const string ANIMATION_NAME_SLIDE_IN = "SLIDE_IN";

	private const string ANIMATION_NAME_SLIDE_OUT = "SLIDE_OUT";

	private const string ANIMATION_NAME_MOVE_DOWN = "MOVE_DOWN";

	private int _animHashWaiting;
	private int _animHashSlideIn;
	private int _animHashSlideOut;
	private int _animHashHided;
	#endregion

	#region UIOIC
	public Image iconImage;
	#endregion

	#region params
	public NewTaskPopup container;
	#endregion

	#region methods

	[SerializeField]
	private Animator _animator;

	void Awake(){
		// Hashes are computed once here and reused by SetState, which plays them on layer 0 from
		// normalized time 0.
		_animHashWaiting = Animator.StringToHash ("Waiting");
		_animHashSlideIn = Animator.StringToHash ("SlideIn");
		_animHashSlideOut = Animator.StringToHash ("SlideOut");
		_animHashHided = Animator.StringToHash ("Hided");
	}

	private float passedShowTime = 0.0f;

	[SerializeField]
	private State _state = State.Hide;

	/// <summary>
	/// Seconds spent in the current state; SetState resets it to zero.
	/// </summary>
	private float _statueTime = 0;
	private float _waitingTime = 0;
	private float _showTime;


	public struct NewTaskPopupItemData{
		public int index;
		public string taskId;
		public Sprite taskSprite;
	}

	public enum State{
		Hide, Waiting, Show
	}

	public void SetShowTime(float time){
		_showTime = time;
	}

	public void SetWaitingTime(float time){
		_waitingTime = time;
	}

	public void Update(){
		_statueTime += Time.deltaTime;
		switch(_state){
		case State.Waiting:
			// The first item of a batch has a waiting time of 0, so it switches to Show on the
			// first Update after entering Waiting.
			if(_statueTime >= _waitingTime){
				SetState(State.Show);
			}
			break;
		case State.Show:
			if(_statueTime >= _showTime){
				SetState(State.Hide);
			}
			break;
		}
	}

	public void SetIcon(string taskKey){
		TaskItem item = TaskConfig.Current.GetItem (taskKey);
		if (item != null) {
			iconImage.sprite = AssetUtility.CreateTaskIcon(item.icon);
		}
	}

	public void SetState(State s){
		// Calling SetState with the current state neither replays its animation nor resets the
		// clock. Repeated Hide calls on a hidden item therefore do nothing.
		if (_state == s) {
			return;
		}
		_state = s;
		_statueTime = 0;
		switch (_state) {
		case State.Waiting:{
				_animator.Play(_animHashWaiting,0,0);
				break;
			}
		case State.Show:{
				_animator.Play(_animHashSlideIn,0,0);
				break;
			}
		case State.Hide:{
				_animator.Play(_animHashSlideOut,0,0);
				break;
			}
		}
	}

	private IEnumerator SetPosEndOfFrame(){
		yield return new WaitForEndOfFrame ();
		Vector3 pos = transform.localPosition;
		pos.y -= SLIDE_DOWN_LENGTH;
		transform.localPosition = pos;
	}

	public bool TestState(State s){
		return s == _state;
	}

	public bool CouldSlideOut(){
		return TestState (State.Show);
	}

	#endregion
	#region ui event

	public void OnClick(){
		// HideAll runs before the checks, so the batch closes even when the switch to task mode is
		// refused.
		container.HideAll ();
		GameManager.Instance.User.NewTaskAvailable = false;
		// Task mode is entered only with no overlay box, no blocking cutscene, and the area's
		// resources reported ready.
		if (!UIBoxOverlay.HasBox() && container.cutSceneCount == 0 && MapManager.Current.AreaResouceIsOK()) {
			HopEnvController.Current.Status = HopEnvStatus.Task;
		}
	}

	#endregion
}
