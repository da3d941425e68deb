/*
 * Shows the energy popup, switching between a full view and a countdown view based on the user's
 * energy state and resizing its panel to match. It refreshes whenever the bound UserEnergy
 * property changes, from Awake until OnDestroy. Buying spends diamonds to refill energy, or sends
 * the player to the diamond shop when diamonds are short. Asking for or sending energy opens the
 * friend message box. Closing goes through CheckClose, which uses EnergyBoxInfo.backType to decide
 * whether to return to the level start box.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex;

/// <summary>
/// Data passed when showing the box. backType names the panel to go back to on close, and only
/// LevelStartBase gets special handling.
/// </summary>
public class EnergyBoxInfo
{
	public Type backType;
	
	public EnergyBoxInfo(Type backType_ = null)
	{
		backType = backType_;
	}
}

public class EnergyBox : PopupPanel
{
    private RectTransform _mainContentRect = null;

    public GameObject fullView;
	public GameObject countdownView;
    public GameObject titleFull;
	public GameObject titleCountDown;
	public Text countdownText;
	public Text countdownBuyButtonCostText;
	public GameObject countdownAskButton;
	public GameObject fullSendButton;
	public FlyProp flyProp;
	
	private EnergyBoxInfo _energyBoxInfo = null;
    [SerializeField] private AdsButtonEnergy _adsButton = null;

    /// <summary>
    /// Panel heights for the full view and the countdown view, applied to the main content in
    /// UpdateView.
    /// </summary>
    public float panelHeight1 = 809;
    public float panelHeight2 = 930;

	public void OnInfoChanged(object changeValue)
	{
		UpdateView();
	}

	#region PopupPanel
	protected override void Awake()
	{
        base.Awake();
        _mainContentRect = mainContent as RectTransform;
		LangConfig lang = LangConfig.Current;
		// The cost label is set once here from config, not in UpdateView.
		countdownBuyButtonCostText.text = string.Format("{0}",CommonConfig.diamondPriceOfFullEnergy);
		
		// Binding here and unbinding in OnDestroy keeps the view current while the box exists.
		// OnInfoChanged ignores the passed value and re-reads the user model.
		ModelBinder.BindProp(ModelPropKey.UserEnergy.ToString(), OnInfoChanged);

        bool gEnableFacebook = FacebookHelper.Instance.active;
		// Friend buttons appear only when the Facebook helper is active at Awake.
		fullSendButton.SetActive(gEnableFacebook);
		countdownAskButton.SetActive(gEnableFacebook);
	}
	
	protected override void OnDestroy()
	{
		ModelBinder.UnbindProp(ModelPropKey.UserEnergy.ToString(), OnInfoChanged);
		
		base.OnDestroy();
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();

        _adsButton.CheckVisibleAndSetActive(true);

        flyProp.gameObject.SetActive(true);
		
		// Holds whatever data the panel was shown with. CheckClose reads backType from it, so the
		// box should be shown with an EnergyBoxInfo.
		_energyBoxInfo = _popupPanelAnimInfo.data as EnergyBoxInfo;

		UpdateView();
	}
	#endregion
	
	private void UpdateView()
	{
		EnergyStatus energyStatus = GameManager.Instance.User.EnergyStatus;
		LangConfig lang = LangConfig.Current;
        
        if (energyStatus.IsFull)
		{
			fullView.SetActive(true);
			countdownView.SetActive(false);

            titleFull.SetActive(true);
			titleCountDown.SetActive(false);

            _mainContentRect.sizeDelta = new Vector2(_mainContentRect.sizeDelta.x, panelHeight1); 
        }
		else
		{
			fullView.SetActive(false);
			countdownView.SetActive(true);

            titleFull.SetActive(false);
			titleCountDown.SetActive(true);
			// The countdown text is formatted from lastEnergyCount and changes only when
			// UpdateView runs.
			countdownText.text = StringUtil.FormatTime(energyStatus.lastEnergyCount);

            _mainContentRect.sizeDelta = new Vector2(_mainContentRect.sizeDelta.x, panelHeight2); 
        }
    }

	#region ButtonEvent
	public void OnBuy()
	{
		UserModel user = GameManager.Instance.User;
		int price = CommonConfig.diamondPriceOfFullEnergy;
        LogEventHelper.Instance.OnBuyEnergyClicked();
        if (price > user.Cash)
		{
			// When diamonds are short, the diamond shop opens with this box's info and type so it
			// can come back here, and this box is hidden with Recover.
			PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.EnergyBox, _energyBoxInfo, typeof(EnergyBox)));
            PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, EnergyBoxGotoType.Diamond.ToString());
        }
		else
		{
			user.ReduceCash(price, UseCashSourceType.EnergyBuy);
            
			// The flying prop shows the energy actually gained: going from 2 to 5 energy flies 3.
			int origin = user.EnergyStatus.Energy;
			user.EnergyStatus.FullEnergy();
			int newEnergy = user.EnergyStatus.Energy - origin;
			flyProp.item.num = newEnergy;
			flyProp.Fly();

			CheckClose(PopupPanelCloseType.OK);
		}
	}

	public void OnAskFriends()
	{
        LogEventHelper.Instance.OnAskForEnergyClicked();
        PopupPanelManager.Current.ShowSendMessageBox(new SendMessageInfo(typeof(EnergyBox), _energyBoxInfo, FriendActionType.Ask, UserModel.GetSystemId(SysteItemType.Energy, 0)));
        PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, EnergyBoxGotoType.AskFriend.ToString());
    }

	public void OnSendFriends()
	{
		PopupPanelManager.Current.ShowSendMessageBox(new SendMessageInfo(typeof(EnergyBox), _energyBoxInfo, FriendActionType.Send, UserModel.GetSystemId(SysteItemType.Energy, 0)));
        PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, EnergyBoxGotoType.AskFriend.ToString());
    }

    private void CheckClose(PopupPanelCloseType type)
    {
        PopupPanelWayType wayType = PopupPanelWayType.Recover;
        // When returning to a level start, the start box reopens for the same level if energy
        // remains. With no energy, a player inside a level is sent to the map. Any other back type
        // hides with the Normal way type instead of Recover.
        if (_energyBoxInfo.backType == typeof(LevelStartBase))
        {
            if (GameManager.Instance.User.EnergyStatus.Energy > 0)
            {
                PopupPanelManager.Current.ShowStartBox(LevelStartBase.LevelId, PopupPanelWayType.Recover, ShowStartBoxReason.keepSameReason);
            }
            else
            {
                if (GameManager.Instance.isLevelScene())
                {
                    GameManager.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
                }
            }
        }
        else
        {
            wayType = PopupPanelWayType.Normal;
        }
        PopupPanelManager.Current.HideEnergyBox(this, wayType, type);
    }

    public void OnClose()
	{
        CheckClose(PopupPanelCloseType.Close);
	}

    /// <summary>
    /// The back key closes through the same path as the close button, once the base allows
    /// escaping.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;

        OnClose();

        return true;
    }
	#endregion
}
