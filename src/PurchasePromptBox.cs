using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player how a purchase ended (done, failed, server error, not valid) and what it gave.
/// </summary>
public class PurchasePromptBox : PopupPanel
{
    [SerializeField]
    private Text _content;
    [SerializeField]
    private GameObject _succView;
    [SerializeField]
    private GameObject _failView;

    private PurchasePromptBoxInfo _info;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as PurchasePromptBoxInfo;
        bool succ = _info.type == SolreTraResult.Success;
        _succView.SetActive(succ);
        _failView.SetActive(!succ);
        _content.text = LangConfig.Current.GetLangByKey("purchasePrompt." + _info.type);
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HidePurchasePromptBox(this, _info);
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
