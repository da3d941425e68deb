/*
 * Popup that sells one in-app purchase item. When shown, it takes the first item from the panel's
 * data array, shows that item's price and logs a show event. Purchase logs a buy event and passes
 * the item id to the purchase manager, with this popup as the listener. The manager's started and
 * finished callbacks are matched against the item id. They switch between the buy button and a
 * spinning loading image and set a purchasing flag that blocks Close and repeat purchases. When a
 * purchase finishes, a result prompt is shown and the popup closes.
 */
using UnityEngine;
using QuabeRex;
using UnityEngine.UI;
using QuabeRex.Purchase;

public class AmazonGiftBox : PopupPanel, SolreTraManagerPurchaseListener
{
    [SerializeField]
    private GameObject _purchaseButton;
    [SerializeField]
    private GameObject _loadingImage;
    [SerializeField]
    private float _loadingAngleSpeed;
    [SerializeField]
    private Text _textPrice;
	private IGameIapItem _iapItem;
    private string _source;
    private bool _purchasing = false;

	protected override void OnShowEffectStart ()
	{
		base.OnShowEffectStart ();
        // The panel data must be an IGameIapItem array with at least one element, and only index 0
        // is used.
        var data = _popupPanelAnimInfo.data as IGameIapItem[];
        _iapItem = data[0];
		_source = _popupPanelAnimInfo.trackV4;
        // This is reset on each show, so a reopened box does not start out locked from an earlier
        // purchase.
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
	}

    private void UpdateView()
    {
        string priceString = _iapItem.priceString;
        _textPrice.text = priceString;
        _loadingImage.gameObject.SetActive(false);
        _purchaseButton.SetActive(true);
    }

	void Update ()
	{
		// The image turns only while it is visible, by _loadingAngleSpeed degrees per second
		// around z.
		if (_loadingImage.activeSelf) {
			var euler = _loadingImage.transform.localEulerAngles;
			euler.z += Time.deltaTime * _loadingAngleSpeed;
			_loadingImage.transform.localEulerAngles = euler;
		}
	}

	public void Close ()
	{
		// Close is ignored while a purchase is in flight, and escape also reaches this path
		// through CanEscape.
		if (_purchasing) {
			return;
		}
		PopupPanelManager.Current.HidePromotionUI (this, PopupPanelCloseType.Close, PromotionAmazonGift.Instance.MainUIType);
	}

	public void Purchase ()
	{
		if (_purchasing) {
			return;
		}
        Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
        SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.GiftBox.ToString(), this);
	}

	override public bool CanEscape ()
	{
		if (!base.CanEscape ()) {
			return false;
		}
		Close ();
		return true;
	}

    public void OnPurchaseStarted(string key)
    {
        // Callbacks for other item ids are ignored, because the manager may report purchases made
        // elsewhere.
        if (key == _iapItem.iapId)
        {
            _purchasing = true;
            _loadingImage.gameObject.SetActive(true);
            _purchaseButton.gameObject.SetActive(false);
        }
    }
    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (key == _iapItem.iapId)
        {
            _purchasing = false;
            _loadingImage.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(true);
            // The result prompt is opened before Close hides this popup.
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
            Close();
        }
    }
}
