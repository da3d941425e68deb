/*
 * Bundles what a purchase prompt needs: the result type, the IAP item, an optional exit callback
 * and an argument for it. The string-id constructor looks the item up in GameIAPConfig and passes
 * it to the item constructor.
 */
using QuabeRex.Purchase;


public class PurchasePromptBoxInfo
{
	public object parameter;
    public OnExitEvent exitEvent;
    public SolreTraResult type;
    public IGameIapItem Item;

	public delegate bool OnExitEvent(object parameter);
    
    public PurchasePromptBoxInfo(SolreTraResult type_, string iapId, OnExitEvent eEvent = null, object parameter_ = null):this(type_,  GameIAPConfig.Instance.GetIAPItemById(iapId), eEvent, parameter_){
    }

	public PurchasePromptBoxInfo(SolreTraResult type_, IGameIapItem item, OnExitEvent eEvent = null, object parameter_ = null){
		type = type_;
		Item = item;
		parameter = parameter_;
		exitEvent = eEvent;
	}

}
