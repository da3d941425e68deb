/*
 * Purchase popup for a single prop. PropBuyInfo names the prop by id and kind (1 is a start prop,
 * 2 an in-game prop) and the panel type to return to. When shown, the box looks up price and
 * quantity in PropConfig and fills its texts and icon. Buying either spends cash and grants the
 * prop, or sends the player to the diamond shop when cash is short. Closing or buying reopens the
 * level start box when that box was the origin.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

public class PropBuyInfo
{
    public int id;
    public int type;
    public System.Type backType;
    public PropBuyInfo(int id_, int type_, System.Type backType_ = null)
    {
        id = id_;
        type = type_;
        backType = backType_;
    }

    public string DebugLog()
    {
        return string.Format("[PropBuyInfo][{0},{1},{2}]", id, type, backType);
    }
}

public class PropBuyBox : PopupPanel
{
    public UITextLanguagePropName titleText;
    public UITextLanguagePropDes desText;
    public Text numText;
    public Text buttonText;
    public UITextLanguagePropNameBuy buyName; //加载的第一个参数为系统道具名,第二个为语言ID的
    public Image icon;

    private PropBuyInfo _info;
    private PropItem _propPayItem; //购买的道具信息

    public void OnBuyItem()
    {
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        if(_propPayItem.price > user.Cash)
        {
            // Cash equal to the price is enough; e.g. price 900 with 900 cash buys. When cash is
            // short, the shop receives this info and box type, and this box hides with Recover and
            // Goto.
            DiamondShopBoxInfo diamondBoxInfo = new DiamondShopBoxInfo(PaySourceVia.BuyPropItem, _info, typeof(PropBuyBox));
            PopupPanelManager.Current.ShowDiamondShopBox(diamondBoxInfo, false);
            PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Recover, PopupPanelCloseType.Goto);   
        }
        else
        {
            string systemId = UserModel.GetSystemId((SysteItemType)_propPayItem.type, _propPayItem.id);
            user.ReduceCash(_propPayItem.price, UseCashSourceType.PropBuy, systemId.ToString());
            // Kind 1 grants a start prop; every other kind is added as an in-game prop.
            if (_propPayItem.type == 1)
            {
                user.AddStartProp((StartPropType)_propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            else
            {
                user.AddProp((PropsType)_propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            // Only a box opened from LevelStartBase reopens the start box, and it does so before
            // this box hides with OK.
            if (_info.backType == typeof(LevelStartBase))
            {
                //重新让startbox弹出来
                PopupPanelManager.Current.ShowStartBox(LevelStartBase.LevelId, PopupPanelWayType.Recover, ShowStartBoxReason.keepSameReason);
            }
            PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
        }
    }

    public void OnClose()
    {
        if (_info.backType == typeof(LevelStartBase))
        {
            //重新让startbox弹出来
            PopupPanelManager.Current.ShowStartBox(LevelStartBase.LevelId, PopupPanelWayType.Recover, ShowStartBoxReason.keepSameReason);
        }
        PopupPanelManager.Current.HidePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
    }

    /// <summary>
    /// Escape is refused when the base refuses; otherwise it acts like the close button.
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

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Panel data must be a PropBuyInfo; otherwise the cast yields null.
        _info = _popupPanelAnimInfo.data as PropBuyInfo;
        _propPayItem = PropConfig.Current.GetPropPayItem(_info.id, _info.type);
        numText.text = StringUtil.FormatXNum(_propPayItem.num);
        LangConfig langConfig = LangConfig.Current;

        buttonText.text = QuabeRex.Utils.StringUtil.FormatNum(_propPayItem.price, 6);
        // A kind other than 1 or 2 logs an error and leaves the icon and prop texts as they were.
        // Quantity and price text are still updated, and the icon is still resized.
        if (_info.type == 1)
        {
            StartPropType pt = (StartPropType)_info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(pt);
            desText.SetProp(pt);
            titleText.SetProp(pt);
            buyName.SetProp(pt);
        }
        else if (_info.type == 2)
        {
            PropsType pt = (PropsType)_info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(pt);
            desText.SetProp(pt);
            titleText.SetProp(pt);
            buyName.SetProp(pt);
        }
        else
        {
            MTDebug.LogError("[PropBuyBox] init info = " + _info.DebugLog());
        }
        ImageUtil.SetSizeAsSpriteNativeSize(icon);
    }
}
