/// <summary>
/// Order action that shows the unlimited start prop box when the map environment is Normal or in
/// activity status and the model allows the tutorial. It sets tutorialShowed and opens the box, and
/// it never unregisters itself.
/// </summary>
public class OrderActionUnlockPropUnlimited : IOrderAction
{
    

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.UnlockUnlimitedProp;
    }

    public bool Execute()
    {
        if ((GameManager.Instance.CurrSceneType == SceneType.MapScene) && (HopEnvController.Current.Status != HopEnvStatus.Normal) && !HopEnvController.Current.IsActivityStatus)
        {
            return false;
        }
            
        // Show tutorial
        if (!GameManager.Instance.User.GetDataModel<UnlimitedStartPropModel>().CanShowTutor())
        {
            return false;
        }
        
        GameManager.Instance.User.GetDataModel<UnlimitedStartPropModel>().tutorialShowed = true;
        PopupPanelManager.Current.ShowUnlimitedPropBox();

        return true;
    }
}
