using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The coin shop: one item per shop offer. While a purchase runs (IsBuying) the shop shows its
/// loading view and cannot be closed. Closing goes back to the box that sent the player here
/// (the info's backType: energy, prop or more-prop box).
/// </summary>
public class DiamondShopBox : PopupPanel
{
    public static bool IsBuying;

    [SerializeField]
    private DiamondShopItem _itemTemplate;
    [SerializeField]
    private Transform _itemsRoot;
    [SerializeField]
    private GameObject _loadingView;

    private readonly List<DiamondShopItem> _items = new List<DiamondShopItem>();
    private DiamondShopBoxInfo _info;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as DiamondShopBoxInfo;
        IsBuying = false;
        _loadingView.SetActive(false);

        List<IGameShopIapItem> offers = new List<IGameShopIapItem>(_info.shopItemList);
        offers.Sort((a, b) => a.order.CompareTo(b.order));
        while (_items.Count < offers.Count)
        {
            _items.Add(Instantiate(_itemTemplate, _itemsRoot));
        }
        for (int i = 0; i < _items.Count; i++)
        {
            if (i < offers.Count)
            {
                _items[i].UpdateDiamondPayItem(this, offers[i], _info.paySourceVia);
            }
            else
            {
                _items[i].gameObject.SetActive(false);
            }
        }
        _itemTemplate.gameObject.SetActive(false);
    }

    public void StartBuy(DiamondShopItem item)
    {
        IsBuying = true;
        _loadingView.SetActive(true);
    }

    public void FinishedBuy()
    {
        IsBuying = false;
        _loadingView.SetActive(false);
    }

    public void OnClose()
    {
        if (IsBuying)
        {
            return;
        }
        PopupPanelManager.Current.HideDiamondShopBox(this);
        if (_info.backType == typeof(EnergyBox))
        {
            PopupPanelManager.Current.ShowEnergyBox((EnergyBoxInfo)_info.data, PopupPanelWayType.Recover);
        }
        else if (_info.backType == typeof(PropBuyBox))
        {
            PopupPanelManager.Current.ShowPropBuyBox((PropBuyInfo)_info.data, PopupPanelWayType.Recover);
        }
        else if (_info.backType == typeof(MorePropBuyPanel))
        {
            PopupPanelManager.Current.ShowMorePropBuyBox((PropBuyInfo)_info.data, PopupPanelWayType.Recover);
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
