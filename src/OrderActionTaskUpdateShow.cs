/// <summary>
/// Order action that returns false while the map scene's environment is not Normal. Otherwise it
/// unregisters itself and returns whether the task upgrade display was shown.
/// </summary>
public class OrderActionTaskUpdateShow : IOrderAction
{
    //顯示工作升級的動畫
    
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.TaskUpdatePanel;
    }
    
    public bool Execute()
    {
        if ((GameManager.Instance.CurrSceneType == SceneType.MapScene) && (HopEnvController.Current.Status != HopEnvStatus.Normal))
        {
            return false;
        }
		OrderActionManager.UnRegisterAction(this); //執行反註冊
        return TaskUpdateShow.Show();
    }  
}
