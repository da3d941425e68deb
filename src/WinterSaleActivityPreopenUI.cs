/*
 * Pre-open popup for the winter sale. It shows the time left until opening and rewrites the text
 * only when the seconds value changes. It closes when the countdown reaches zero, when confirm is
 * pressed, or when a PromotionWinter.StateChanged event finds the activity period at TimeUp. It
 * tracks giftBoxPre with "0" on show and "1" on hide, using the first IAP item in the panel data.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;


public class WinterSaleActivityPreopenUI: PopupPanel
{
	public Button confirmBtn;
	public Text textTimeLeft;
	private IGameIapItem _iapItem;
	private int _lastTimeLeft = -1;
	
	/// <summary>
	/// Also unregisters the state handler that Awake registered.
	/// </summary>
	public void Close()
	{
		PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionWinter.Instance.PreopenUIType);
		EventManager.UnregisterEvent("PromotionWinter.StateChanged", OnStateChanged);
	}

	protected override void Awake()
	{
		base.Awake();
		confirmBtn.onClick.AddListener(Close);
	
		// If the description text exists at this path and has a UITextLanguage, it receives
		// OpenLevel as its argument; otherwise this step is skipped.
		Transform trans = transform.Find("Content/Text/DesText");
		if (trans != null)
		{
			UITextLanguage langText = trans.GetComponent<UITextLanguage>();
			if (langText != null)
			{
				langText.arg = PromotionWinter.Instance.OpenLevel.ToString();
			}
		}


		EventManager.RegisterEvent("PromotionWinter.StateChanged", OnStateChanged);
	}
	
	private void Update()
	{
		int leftTime = PromotionWinter.Instance.GetPreOpenLeftTime();
		if (leftTime > 0)
		{
			if (_lastTimeLeft != leftTime)
			{
				textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, leftTime));
				_lastTimeLeft = leftTime;
			}
		}
		else 
		{
			Close();
		}
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		// The panel data must be an IGameIapItem array with at least one element. _iapItem is kept
		// for the hide track.
		IGameIapItem[] iapItems = _popupPanelAnimInfo.data as IGameIapItem[];
		_iapItem = iapItems[0];
		Tracker.Instance.Track("giftBoxPre", "0", _iapItem.iapKey, _iapItem.iapId);
	}
	
	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();
		Tracker.Instance.Track("giftBoxPre", "1", _iapItem.iapKey, _iapItem.iapId);
	}
	
	private void OnStateChanged()
	{
		ActivityPeriod period =
			ActivityManager.Instance.GetActivityPeriod(ActivityType.Feature_Winter_Sale);
		if (period == ActivityPeriod.TimeUp)
		{
			Close();
		}
	}
}
