/*
 * Tutorial popup for the animal ball activity. It shows the remaining time, a play button that
 * opens the level start box, and a close button. The show data is a string source used for
 * tracking, and when it parses to 2, closing reopens the main activity panel in mode 3. The panel
 * closes itself once the time runs out, when the model is missing, or when the activity-close
 * event arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;
using QuabeRex;
using DG.Tweening;

public class AnimalBallActivityTutoUI : PopupPanel
{
	public static AnimalBallActivityTutoUI Instance { get; private set; }

	public Text timeLabel;
	public HighLightButton playBtn;
	public HighLightButton closeBtn;

	AnimalBallActivityController _controller;
	AnimalBallActivityUserModel _userModel;
	double _lastTimeLeft = -1;
	/// <summary>
	/// Source string from the show data; it stays null when none is passed.
	/// </summary>
	string _source;

	/// <summary>
	/// Tracks the close with its source before hiding, and only once, because of the IsHiding
	/// guard.
	/// </summary>
	public void ClosePanel()
	{
		if(!IsHiding() && PopupPanelManager.Current != null)
		{
			if(_controller != null)
				Tracker.Instance.TrackAnimalBallPanel("1", _source, _controller.GetConfig().Id.ToString());
			PopupPanelManager.Current.HideAnimalBallActivityTutoUI(this);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		Instance = this;

		_controller = ActivityManager.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
		if(_controller != null)
		{
			_userModel = _controller.GetUserModel<AnimalBallActivityUserModel>();
		}
	}

	// Use this for initialization
	void Start()
	{
		// Tracks the click, closes this panel, then opens the start box for the current level with
		// the activity as the reason.
		playBtn.onClick.AddListener( delegate()
		{
			Tracker.Instance.TrackAnimalBallPanel("2", _source, _controller.GetConfig().Id.ToString());

			ClosePanel();
			PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromAnimalBallActivity);
		});
		closeBtn.onClick.AddListener(() =>
		{
			ClosePanel();
			// Source "2" is what the main panel's info button passes, so this returns the player
			// to that panel in the mode with its buttons enabled.
			if(int.Parse(_source) == 2)
			{
				PopupPanelManager.Current.ShowAnimalBallActivityMainUI(3);
			}
		});
	}

	// Update is called once per frame
	void Update()
	{
		// Unlike the main panel, this one closes as soon as the time is over, without waiting for
		// the end awards.
		if(_userModel == null || _userModel.timeLeft <= 0)
		{
			ClosePanel();
			return;
		}

		if(_lastTimeLeft != _userModel.timeLeft)
		{
			timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
			_lastTimeLeft = _userModel.timeLeft;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		if (_userModel == null)
		{
			ClosePanel();
			return;
		}

		if(_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null)
		{
			_source = (string)_popupPanelAnimInfo.data;
		}

		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
		if (_userModel == null)
		{
			ClosePanel();
			return;
		}
	}

	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();
		

		EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}

	/// <summary>
	/// Closes and reports the back action handled whenever the base allows it; no button lock
	/// applies here.
	/// </summary>
	public override bool CanEscape()
	{
		if (!base.CanEscape())
			return false;
		ClosePanel();
		return true;
	}

	void OnActivityClosed(ActivityType typeValue)
	{
		if (typeValue == ActivityType.AnimalballEvent)
		{
			if (gameObject.activeInHierarchy && !IsHiding())
				ClosePanel();
		}
	}
}
