/*
 * Shows the first-connection diamond reward. On show it sets the amount and the FlyProp's diamond
 * item. OK, close and escape all grant the diamonds, mark the gift as received in the client and
 * server state, disable both buttons, and hide the panel once the prop has flown.
 */
using QuabeRex.Utils;
using RSG;
using UnityEngine;
using UnityEngine.UI;

public class FB1stLoginAwardBox : PopupPanel
{
    [SerializeField]
    private Text _rewardNum;
    [SerializeField]
    private FlyProp _flyProp;
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Button _CloseButton;

    bool _rewardAnimIsPlaying;

    public override bool CanEscape()
    {
        // While the reward is flying, escape returns true without granting again.
        if (_rewardAnimIsPlaying)
        {
            return true;
        }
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
        // Cleared on each show so escape can close the box again.
        _rewardAnimIsPlaying = false;
        _flyProp.item = new SystemAwardItem(SysteItemType.Diamond, 0, CommonConfig.facebookConnectBoxDiamondAward);
        _rewardNum.text = CommonConfig.facebookConnectBoxDiamondAward.ToString();
    }

    public void OnClose()
    {
        QuabeRex.Singleton<GameManager>.Instance.User.AddCash(CommonConfig.facebookConnectBoxDiamondAward, TrackGotSource.FacebookConnect);
        QuabeRex.Singleton<GameManager>.Instance.User.got1stConnGiftClient = true;
        QuabeRex.Singleton<GameManager>.Instance.User.got1stConnGiftServer = UserModel.Got1stConnGiftState.Got;
        _rewardAnimIsPlaying = true;
        _CloseButton.interactable = false;
        _okButton.interactable = false;
        _flyProp.Fly(() =>
        {
            PopupPanelManager.Current.HideFB1stLoginAwardBox(this);
        });
    }

    public void OnOk()
    {
        OnClose();
    }
}
