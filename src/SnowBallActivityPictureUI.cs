/*
 * Shows a snowball activity prompt that is dismissed by tapping its background. The tap button is
 * disabled on Awake and at each show start, and Update re-enables it only after the show effect
 * finishes and _lastTime runs out. The panel listens for the activity-close event between show and
 * hide and closes when the snowball event ends.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 雪球活动提示UI.
/// </summary>
public class SnowBallActivityPictureUI : PopupPanel
{
	/// <summary>
	/// 触摸关闭的按钮.
	/// </summary>
	public Button bgBtn;

	/// <summary>
	/// 上次计时.
	/// </summary>
	private float _lastTime;

	/// <summary>
	/// 显示结束可以计数.
	/// </summary>
	private bool _isCanUpdate;

	/// <summary>
	/// 类对象.
	/// </summary>
	public static SnowBallActivityPictureUI Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// 关闭面板.
	/// </summary>
	public void ClosePanel()
	{
		if (!IsHiding() && PopupPanelManager.Current != null)
		{
			PopupPanelManager.Current.HideSnowBallActivityPictureUI(this);
		}
	}

	/// <summary>
	/// 唤醒.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		// _lastTime is assigned only here, so the countdown in Update ends on the first frame
		// after the show effect finishes.
		_lastTime = 0;
		_isCanUpdate = false;
		if (bgBtn != null)
		{
			bgBtn.enabled = false;
		}
	}
	
	private void Start()
	{
		bgBtn.onClick.AddListener(() =>
		{
			ClosePanel();
		});
	}

	private void Update()
	{
		if (_isCanUpdate)
		{
			_lastTime -= Time.deltaTime;
			if (_lastTime <= 0)
			{
				_isCanUpdate = false;
				bgBtn.enabled = true;
			}
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	protected override void OnShowEffectStart()
	{
		// Disabled before the base show runs, so taps during the opening effect are ignored until
		// Update re-enables the button.
		bgBtn.enabled = false;
		base.OnShowEffectStart();
		
		QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
		_isCanUpdate = true;
	}
	
	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();
		QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
		// Escape is not held back by the tap delay; it closes the panel whenever the base allows
		// escaping.
		ClosePanel();
		return true;
	}
	
	/// <summary>
	/// 某个活动结束.
	/// </summary>
	private void OnActivityClosed(ActivityType typeValue)
	{
		if (typeValue == ActivityType.SnowballEvent && gameObject.activeInHierarchy && !IsHiding())
		{
			ClosePanel();
		}
	}
}
