
/// <summary>
/// Action, panel state and opening source values for tracking the Christmas panel and shop.
/// </summary>
public enum TrackChristmasPanelAction
{
    ShowPanel,
    ClickEnterEvent,
    ClickClose,
}

public enum TrackChristmasPanelType
{
    Normal,
    EventOver,
}

public enum TrackChristmasPanelShowSource
{
    None,
    AutoShow,
    PlayerClickEntryShow,
}

public enum TrackChristmasShopAction
{
    EnterShop,
    BuySucc,
}
