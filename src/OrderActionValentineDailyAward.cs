/// <summary>
/// Order action that plays the daily Valentine cutscene for a purchased gift until the fifth reward
/// is taken. After day 5 with no time left, it marks the fifth reward as got, adds a local closing
/// mail, tracks the close and returns false. Otherwise it waits for ready assets and creates the
/// map bird controller when it is missing and time remains. It clamps the day to 5, so day 7 plays
/// cutscene 5, and skips a day already rewarded. It unregisters itself only right before playing,
/// so every false return leaves it registered.
/// </summary>
public class OrderActionValentineDailyAward : IOrderAction
{
    public OrderActionValentineDailyAward()
    { }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ValentineDailyAward;
    }
    
    public bool Execute()
    {
        // Fifth Gift get
        if (BirdLoginController.Instance.GetUserModel().fifthGet) {
            return false;
        }
        
        if (!BirdLoginController.Instance.GetUserModel().purchaseGift) {
            return false;
        }

        // Begin Day
        int dayNow = BirdLoginController.Instance.GetUserModel().openDay;
        
        // Not valid day
        if ((dayNow > 5) && (BirdLoginController.Instance.GetUserModel().timeLeft <= 0)) {
            BirdLoginController.Instance.GetUserModel().fifthGet = true;             
            MailManager.current.AddLocalMail("Localmail_Promotion_Valentine", MailData.EMailType.LocalMail);
            Tracker.Instance.TrackCloseLovegift("1", "-1");
            
            return false;
        }
        
        // Need matching preload
        if (BirdLoginController.Instance.GetAssetState() != BirdEntryAssetState.COMPLETEDREADY)
        {
            return false;
        }
        
        // when daily panel pop and VD not amble to show
        if (ValentineSaleMapBirdController.Instance == null) {
            if (BirdLoginController.Instance.GetUserModel().timeLeft > 0) {
                ValentineSaleMapBirdController.CreatePrefab();
            } 
            else {
                return false;
            }
        }
        
        // Get Reward Day
        dayNow = System.Math.Min(dayNow, 5);
        if(BirdLoginController.Instance.GetUserModel().HasRewardGot(dayNow)){
            return false;
        }
        
        if (ValentineSaleMapBirdController.Instance == null) {
            return false;
        }
            
        OrderActionManager.UnRegisterAction(this); //執行反註冊
       
        ValentineSaleMapBirdController.Instance.PlayCutscene(dayNow);
        
        return true;
    }
}
