/*
 * Runs the popup for buying more of one prop with the player's cash. OnShowEffectStart reads the
 * PropBuyInfo passed in the popup animation data, looks up the matching pay item and fills in the
 * icon, count, price and texts. OnBuyItem and OnClose then hide the panel through
 * PopupPanelManager with different close types. OnBuyItem depends on the show step having run,
 * since _propPayItem is set only there.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QuabeRex.Utils;

public class MorePropBuyPanel : PopupPanel
{
    public UITextLanguagePropNameBuyTry titleText;
    public UITextLanguagePropDes desText;

    public Text numText;
    public Text buttonText;

    public UITextLanguagePropNameBuy buyName;

    public Image icon;

    private PropBuyInfo _info;
    private PropItem _propPayItem;

    public void OnBuyItem()
    {
        UserModel um = GameManager.Instance.User;

        // When cash is short, this opens the diamond shop with this panel's info and hides with
        // the Recover way type, which also stops OnHideEffectDone from notifying the level
        // controller.
        if (_propPayItem.price > um.Cash)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.BuyPropItem, _info, typeof(MorePropBuyPanel)));
            PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Recover, PopupPanelCloseType.Goto);
        }
        else
        {
            string idStr = UserModel.GetSystemId((SysteItemType)_propPayItem.type, _propPayItem.id);
            // Cash is deducted before the prop is granted; start props and in-level props go to
            // different inventories according to the pay item type.
            um.ReduceCash(_propPayItem.price, UseCashSourceType.PropBuy, idStr);

            if (_propPayItem.type == (int)SysteItemType.StartProp)
            {
                um.AddStartProp((StartPropType)_propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }
            else
            {
                um.AddProp((PropsType)_propPayItem.id, _propPayItem.num, TrackGotSource.PropBuyBox);
            }

            PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
        }
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideMorePropBuyBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;
        // Escape acts like the close button once the base class allows it.
        OnClose();
        return true;
    }

    #region ui animation
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _info = _popupPanelAnimInfo.data as PropBuyInfo;

        _propPayItem = PropConfig.Current.GetPropPayItem(_info.id, _info.type);

        numText.text = StringUtil.FormatXNum(_propPayItem.num);

        LangConfig lang = LangConfig.Current;

        buttonText.text = StringUtil.FormatNum( _propPayItem.price,6);

        string nameStr = string.Empty;
        if (_info.type == (int)SysteItemType.StartProp)
        {
            StartPropType startType = (StartPropType)_info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(startType);
            nameStr = lang.GetLangByKey("startProp.name." + startType);

            desText.SetProp(startType);
            buyName.SetProp(startType);
            titleText.SetProp(startType);
        }
        else if (_info.type == (int)SysteItemType.PropItem)
        {
            PropsType propType = (PropsType)_info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(propType);
            nameStr = lang.GetLangByKey("gameProp.name." + propType);

            desText.SetProp(propType);
            buyName.SetProp(propType);
            titleText.SetProp(propType);
        }
        else
        {
            // Any other type leaves the icon sprite and texts as they were and only logs the info.
            MTDebug.LogError("[MorePropBuyBox] init info = " + _info.DebugLog());
        }
        icon.SetSizeAsSpriteNativeSize();
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        // Only a Normal hide, which comes from buying or closing, tells the level controller that
        // the box is gone.
        if (_popupPanelAnimInfo.wayType == PopupPanelWayType.Normal)
        {
            LevelController.Current.OnMorePropBuyBoxHide();
        }
    }
    #endregion
}
