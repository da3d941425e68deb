/*
 * A popup that shows either a lost-connection message or a purchasing-unavailable message, chosen
 * by the result string in the BoxData passed through the panel's animation info. When the show
 * effect starts, it caches the result and the attached object and fills the three texts. When the
 * show effect finishes, a SUCCESS result closes the box straight away. Closing, by escape or
 * through OnClose, hides the box via PopupPanelManager. If the attached object is a
 * DiamondShopBoxInfo that names a panel type to go back to, that energy or prop purchase panel is
 * then reopened in Recover mode with its stored data.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkDisconnectivityBox : PopupPanel
{
    /// <summary>
    /// Result keys compared in OnShowEffectStart and OnShowEffectDone; NetworkStatus passes
    /// NETWORK_ERROR when it finds no connection.
    /// </summary>
    public const string NETWORK_ERROR = "NetworkError";
    public const string FETCH_PRICE_FAIL = "FetchPriceFail";
    public const string PURCHASE_SYSTEM_INITIALIZING = "PurchaseSystemInitializing";
    public const string GOOGLE_PURCHASE_NOT_AVAILABLE = "GooglePurchaseNotAvailable";
    public const string SUCCESS = "Success";

    [SerializeField]
    private Text _textTitle;
    [SerializeField]
    private Text _textTip;
    [SerializeField]
    private Text _textButton;

    /// <summary>
    /// Both fields are set in OnShowEffectStart and read later by OnShowEffectDone and OnClose, so
    /// they always hold the values from the latest show.
    /// </summary>
    private string _result;
    private object _boxDataObj;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // The as-cast gives null for anything that is not a BoxData, and the next line would then
        // throw, so callers must pass a BoxData.
        BoxData data = _popupPanelAnimInfo.data as BoxData;
        _result = data.result;
        _boxDataObj = data.obj;
        // Three results share the disconnected texts; any other result, SUCCESS included, leaves
        // the texts unchanged.
        if (_result == NETWORK_ERROR || _result == FETCH_PRICE_FAIL || _result == PURCHASE_SYSTEM_INITIALIZING)
        {
            _textTitle.text = LangConfig.Current.GetLangByKey("Common.NetworkDisconnectivity.title");
            _textTip.text = LangConfig.Current.GetLangByKey("Common.NetworkDisconnectivity.des");
            _textButton.text = LangConfig.Current.GetLangByKey("Common.NetworkDisconnectivity.button");
        }else if(_result == GOOGLE_PURCHASE_NOT_AVAILABLE)
        {
            _textTitle.text = LangConfig.Current.GetLangByKey("PurchasingUnavailable_title");
            _textTip.text = LangConfig.Current.GetLangByKey("PurchasingUnavailable _text");
            _textButton.text = LangConfig.Current.GetLangByKey("PurchasingUnavailable_button");
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        // A SUCCESS box closes itself as soon as its show animation completes and never waits for
        // input.
        if(_result == SUCCESS)
        {
            OnClose();
        }
    }

    /// <summary>
    /// Escape closes the box only when the base class allows it, and returns true after closing.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    public void OnClose()
    {
        // The box is hidden first, before any panel it came from is shown again.
        PopupPanelManager.Current.HideNetworkDisconnectivityBox(this);
        // backType picks the panel to restore, and info.data is cast to that panel's info type; a
        // backType matching none of the three restores nothing.
        if(_boxDataObj != null && _boxDataObj is DiamondShopBoxInfo)
        {
            DiamondShopBoxInfo info = _boxDataObj as DiamondShopBoxInfo;
            if(info.backType != null)
            {
                if(info.backType == typeof(EnergyBox))
                {
                    PopupPanelManager.Current.ShowEnergyBox((EnergyBoxInfo)info.data, PopupPanelWayType.Recover);
                }else if(info.backType == typeof(PropBuyBox))
                {
                    PopupPanelManager.Current.ShowPropBuyBox((PropBuyInfo)info.data, PopupPanelWayType.Recover);
                }else if(info.backType == typeof(MorePropBuyPanel))
                {
                    PopupPanelManager.Current.ShowMorePropBuyBox((PropBuyInfo)info.data, PopupPanelWayType.Recover);
                }
            }
        }
    }

    /// <summary>
    /// Carries the result key and an optional object, such as a DiamondShopBoxInfo, into the popup.
    /// </summary>
    public class BoxData
    {
        public string result;
        public object obj;

        public BoxData(string result, object obj)
        {
            this.result = result;
            this.obj = obj;
        }
    }
}
