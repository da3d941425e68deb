/// <summary>
/// Order action whose result is whether the user sync choice box can be shown. If the user picks
/// the server data while on the map, the map scene is reloaded fresh.
/// </summary>
public class OrderActionUserSyncChoose : IOrderAction
{
    public OrderActionUserSyncChoose()
    { }
    
    
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.UserData;
    } 

	public bool Execute()
	{
		return UserSyncChooseBox.CanShowUserSyncChooseBox(ChooseFinishAction);
	}

    public void ChooseFinishAction(bool chooseServer)
	{
		if (chooseServer && GameManager.Instance.isMapScene ())
		{
            GameManager.Instance.GotoMapScene(TrackChangeMapActionType.FreshScene);
		}
	}

}
