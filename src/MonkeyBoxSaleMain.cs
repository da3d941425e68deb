/*
 * Purchase popup for the monkey box sale. On each show it takes the first gift of
 * PromotionMonkeySaleBox as the purchase item, sends a tracking event, and fills in the price, the
 * gold amount, the remaining purchase count and a preview of up to six configured rewards. The
 * purchase button disables all buttons and starts a purchase whose start and finish callbacks come
 * back through the listener interface. While a purchase is running, _purchasing blocks closing.
 * Update spins the loading image and closes the panel when the gift's time runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using QuabeRex.Purchase;
using Spine.Unity;

public class MonkeyBoxSaleMain : PopupPanel, SolreTraManagerPurchaseListener
{
    /// <summary>
    /// Only the first six reward weights from MonkeyBoxSaleConfig are shown.
    /// </summary>
    private const int _MAX_SHOW_REWARDS_COUNT = 6;

    [SerializeField]
    private Text _goldText;

    [SerializeField]
    private Button _closeBtn;

    [SerializeField]
    private UITextLanguage _remainTimesLang;

    /// <summary>
    /// Tracking source: "1" when opened with trackV4 "ClickBtn", else "0".
    /// </summary>
    private string _source;

    [SerializeField]
    private GameObject _unlimitedEnergyObj;

    [SerializeField]
    private GameObject _propObj;

    [SerializeField]
    private GameObject _furnitureObj;

    [SerializeField]
    private Button _furnitureBtn;

    [SerializeField]
    private GameObject _handGlassObj;
    private bool _canPreviewFurniture;
    private List<string> _previewFurnitureIDs;

    [SerializeField]
    private Button _purchaseBtn;
    private bool _purchasing;

    private IGameIapItem _iapItem;

    [SerializeField]
    private Text _textPrice;

    [SerializeField]
    private GameObject _loadingImage;

    [SerializeField]
    private Text _textTimeLeft;
    /// <summary>
    /// Degrees added to the z angle per second while the loading image is active.
    /// </summary>
    private float _loadingAngleSpeed = -200f;
    /// <summary>
    /// Last whole-second value shown, so the text is rebuilt only when that value changes.
    /// </summary>
    private int _lastTimeLeft = -1;

    /// <summary>
    /// Closing is refused while a purchase is in progress.
    /// </summary>
    private void OnClose()
    {
        if (!_purchasing && PopupPanelManager.Current != null)
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionMonkeySaleBox.Instance.MainUIType);
    }

    protected override void Awake()
    {
        base.Awake();
        _purchaseBtn.onClick.AddListener(OnPurchaseBtnClicked);
        _closeBtn.onClick.AddListener(OnClose);
        _furnitureBtn.onClick.AddListener(OnFurniturePreviewClicked);
    }

    private void Update()
    {
        LoadingAnimUpdate();
        RefreshTime();
    }

    /// <summary>
    /// Walks the weights in order. The first skin entry moves the shared furniture slot to that
    /// index, unlimited-energy entries clone _unlimitedEnergyObj, and all others, including later
    /// skins, clone _propObj. The templates are hidden afterwards so only clones show. Example:
    /// [prop, skin, energy] gives a prop clone at 0, furniture at 1 and an energy clone at 2.
    /// </summary>
    private void GenerateAwardsPreviewPanel()
    {
        var weights = MonkeyBoxSaleConfig.Instance.weights;

        bool isGenerateFurniture = false;
        for (int i = 0; i < weights.Count; ++i)
        {
            if (i >= _MAX_SHOW_REWARDS_COUNT)
                break;

            if (weights[i].type == (int)SysteItemType.Skin && !isGenerateFurniture)
            {
                isGenerateFurniture = true;
                UpdateFurnitureState(i);
            }
            else if (weights[i].type == (int)SysteItemType.UnlimitEnergy)
            {
                var award = new SystemAwardItem(SysteItemType.UnlimitEnergy, weights[i].subType, weights[i].count);
                GenerateAwardView(_unlimitedEnergyObj, award, i);
            }
            else
            {
                var award = new SystemAwardItem((SysteItemType)weights[i].type, weights[i].subType, weights[i].count);
                GenerateAwardView(_propObj, award, i);
            }
        }

        if (_unlimitedEnergyObj.active)
            _unlimitedEnergyObj.SetActive(false);
        if (_propObj.active)
            _propObj.SetActive(false);
        if (!isGenerateFurniture)
            _furnitureObj.SetActive(false);
    }

    private void UpdateFurnitureState(int siblingIndex)
    {
        if (!_furnitureObj.active)
            _furnitureObj.SetActive(true);
        _furnitureObj.transform.SetSiblingIndex(siblingIndex);
        UpdateFurniturePreviewState();
    }

    /// <summary>
    /// Does nothing without a template; each clone is placed beside the template under the same
    /// parent.
    /// </summary>
    private void GenerateAwardView(GameObject prefab, SystemAwardItem award, int siblingIndex)
    {
        if (prefab == null)
            return;
        var go = Instantiate(prefab, prefab.transform.parent);
        go.GetComponent<SystemAwardItemView>().UpdateView(award);
        go.transform.SetSiblingIndex(siblingIndex);
    }

    /// <summary>
    /// Also fetches the skin IDs that the preview button later uses.
    /// </summary>
    private void UpdateFurniturePreviewState()
    {
        _canPreviewFurniture = PromotionMonkeySaleBox.Instance.CanPreviewFurnitures(out _previewFurnitureIDs);
        _handGlassObj.SetActive(_canPreviewFurniture);
    }

    /// <summary>
    /// 预览家具
    /// </summary>
    public void OnFurniturePreviewClicked()
    {
        if (_canPreviewFurniture)
        {
            OnClose();
            if (HopEnvController.Current != null)
            {
                HopEnvController.Current.StartPreviewSkins(true, _previewFurnitureIDs, null, "MonkeyBoxSale", LangConfig.Current.GetLangByKey("MonkeyBoxSale_exist"));
            }
        }
    }

	private void InitIapItem()
    {
        // Needs AllGift to hold at least one gift.
        _iapItem = PromotionMonkeySaleBox.Instance.AllGift[0];
    }


    /// <summary>
    /// OnPurchaseFinished is what enables the buttons again.
    /// </summary>
    private void OnPurchaseBtnClicked()
    {
        _purchaseBtn.enabled = false;
        _closeBtn.enabled = false;
        _furnitureBtn.enabled = false;

        Tracker.Instance.TrackMonkeyBoxSaleMainUI("2", _source);
        Purchase();
    }

    /// <summary>
    /// Ignored while a purchase is running or the panel is hiding; with no purchases left, the
    /// panel just closes.
    /// </summary>
    public void Purchase()
    {
        if (_purchasing || IsHiding())
            return;

        if (PromotionMonkeySaleBox.Instance.RemainPurchaseTimes > 0)
        {
            SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.MonkeySaleBox.ToString(), this, SolreTraResult.None);
        }
        else
        {
            OnClose();
        }
    }

    /// <summary>
    /// Callbacks for other items are ignored by matching the key.
    /// </summary>
    public void OnPurchaseStarted(string key)
    {
        if (key == _iapItem.iapId)
        {
            _purchasing = true;
            _loadingImage.gameObject.SetActive(true);
            _purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        // Unity's == treats a destroyed object as null, so a callback that arrives after the panel
        // is destroyed returns here.
        if (this == null || gameObject == null)
            return;

        if (key == _iapItem.iapId)
        {
            _purchasing = false;
            _purchaseBtn.enabled = true;
            _closeBtn.enabled = true;
            _furnitureBtn.enabled = true;
            _loadingImage.gameObject.SetActive(false);
            _purchaseBtn.gameObject.SetActive(true);

            // Only success closes the panel; any other result leaves it open with the buttons
            // restored.
            if (result == SolreTraResult.Success)
            {
                OnClose();
            }
        }
    }

    /// <summary>
    /// Called every frame; closes the panel as soon as the remaining time is zero or less.
    /// </summary>
    private void RefreshTime()
    {
        int leftTime = PromotionMonkeySaleBox.Instance.GetCurrentGiftLeftTime();
        if (leftTime > 0)
        {
            if (_lastTimeLeft != leftTime)
            {
                _textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, leftTime));
                _lastTimeLeft = leftTime;
            }
        }
        else
        {
            OnClose();
        }
    }

    private void LoadingAnimUpdate()
    {
        if(_loadingImage.activeSelf)
        {
            var euler = _loadingImage.transform.localEulerAngles;
            euler.z += (Time.deltaTime * _loadingAngleSpeed);
            _loadingImage.transform.localEulerAngles = euler;
        }
    }

    private void InitView()
    {
        _textPrice.text = SolreTraManager.Instance.PriceStringOfItem(_iapItem.iapId);

        // "--" is replaced two lines later by the gold amount from the config.
        _goldText.text = "--";
        var monkeyAwardItems = _iapItem.awardItems;
        _goldText.text = MonkeyBoxSaleConfig.Instance.goldAward.num.ToString();
        GenerateAwardsPreviewPanel();

        _remainTimesLang.arg = PromotionMonkeySaleBox.Instance.RemainPurchaseTimes.ToString();
        _remainTimesLang.Refresh();
        _loadingImage.SetActive(false);
        _purchaseBtn.gameObject.SetActive(true);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        InitIapItem();
        _purchasing = false;
        _source = _popupPanelAnimInfo.trackV4 == "ClickBtn" ? "1" : "0";
        Tracker.Instance.TrackMonkeyBoxSaleMainUI("1", _source);

        InitView();
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracker.Instance.TrackMonkeyBoxSaleMainUI("3", _source);
    }

    /// <summary>
    /// Escape is refused while the base refuses it or a purchase is running; otherwise the panel
    /// closes through OnClose and the key press is reported as handled.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape() || _purchasing)
            return false;

        OnClose();
        return true;
    }
}
