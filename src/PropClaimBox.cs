/*
 * Popup announcing a prop the player receives. PropClaimInfo gives the prop id, its kind (1 is a
 * start prop, 2 an in-game prop) and the amount; these fill the icon, title, description and
 * amount text when the box is shown. Claim and close both just hide the box through
 * PopupPanelManager, with OK or Close.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

public class PropClaimInfo
{
    public int id;
    public int type;
    public int num;
    public PropClaimInfo(int id_, int type_, int num_)
    {
        id = id_;
        type = type_;
        num = num_;
    }
}

public class PropClaimBox : PopupPanel
{
    public UITextLanguagePropName titleText;
    public UITextLanguagePropDes desText;
    public Text numText;
    public Image icon;

    private PropClaimInfo _info;

    /// <summary>
    /// Nothing is granted here; the OK close type is passed along with the info.
    /// </summary>
    public void OnClaim()
    {
        PopupPanelManager.Current.HidePropClaimBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
    }
    public void OnClose()
    {
        PopupPanelManager.Current.HidePropClaimBox(this, _info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
    }

    /// <summary>
    /// Once the base allows escape, it acts like the close button.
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
        _info = _popupPanelAnimInfo.data as PropClaimInfo;
        numText.text = StringUtil.FormatXNum(_info.num);
        LangConfig langConfig = LangConfig.Current;
        // A kind other than 1 or 2 leaves the icon and texts unchanged. The amount text is still
        // set and the icon is still resized.
        if (_info.type == 1)
        {
            StartPropType pt = (StartPropType)_info.id;
            icon.sprite = AssetUtility.CreateStartPropImage(pt);
            titleText.SetProp(pt);
            desText.SetProp(pt);
        }
        else if (_info.type == 2)
        {
            PropsType pt = (PropsType)_info.id;
            icon.sprite = AssetUtility.CreateGamePropImage(pt);
            titleText.SetProp(pt);
            desText.SetProp(pt);
        }
        ImageUtil.SetSizeAsSpriteNativeSize(icon);
    }
}
