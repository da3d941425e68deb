/// <summary>
/// Order action that plays Valentine cutscene 5 only when the map bird controller exists and the
/// bird assets are ready. The controller must also need the fifth award, the gift must be
/// purchased, and the fifth reward must not yet be taken. It unregisters itself just before
/// playing.
/// </summary>
public class OrderActionValentineColdDownAward : IOrderAction
{
    public OrderActionValentineColdDownAward()
    { }
    
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ValentineDailyColdDownAward;
    }
    
    public bool Execute()
    {
        if (ValentineSaleMapBirdController.Instance == null) {
            return false;
        }
        if (BirdLoginController.Instance.GetAssetState() != BirdEntryAssetState.COMPLETEDREADY)
        {
            return false;
        }
        
        if (!ValentineSaleMapBirdController.Instance.needGotFifthAward) {
            return false;
        }
        
        // Fifth Gift don't get
        if (BirdLoginController.Instance.GetUserModel().fifthGet) {
            return false;
        }
        
        if (!BirdLoginController.Instance.GetUserModel().purchaseGift) {
            return false;
        }
            
        OrderActionManager.UnRegisterAction(this); //執行反註冊
       
        ValentineSaleMapBirdController.Instance.PlayCutscene(5);
        
        return true;
    }
}
