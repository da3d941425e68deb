/*
 * Shows one entry of a holiday shop and handles buying it. Refresh loads the reward config at an
 * index, fills in the price, icon and names, and toggles the sold-out and holiday-only objects.
 * OnBuy checks the user's christmasModel again, then either spends its cash and grants the reward
 * or opens a top-up box. After a purchase it plays fly animations and may mark a skin as sold out
 * or close the shop for a cutscene. OnBuy relies on config, which only Refresh assigns.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChristmasShopItem : MonoBehaviour {

	public int index;
	public GameObject soldOut;
	public GameObject buyButton;

	public Text price;
	public Image icon;
	public UITextLanguage name; 
    public UITextLanguage winterOnlyName;

	public ChristmasConfigRewardItem config;
	public ChristmasShop shop;
    public GameObject[] winterOnlyObj;
    public GameObject[] notWinterOnlyObj;

	/// <summary>
	/// Every slot must be filled, because OnBuy dereferences each one without a null check.
	/// </summary>
	public FlyProp[] startPropGroup = new FlyProp[3];

	public void Refresh(int index) {
		this.index = index;
		config = ChristmasConfig.Current.GetAwardAtIndex(index);
		price.text = config.cost.ToString();
		icon.sprite = config.CreateIcon();
		bool isSoldOut = GameManager.Instance.User.christmasModel.IsSoldOut(index);
		soldOut.SetActive(isSoldOut);
        // Both arrays and their entries may be null. Holiday-only rewards show winterOnlyObj and
        // hide notWinterOnlyObj, and other rewards do the reverse.
        if (winterOnlyObj != null)
        {
            foreach (var val in winterOnlyObj)
            {
                if(val != null)
                {
                    val.SetActive(config.holidayOnly);
                }
            }
        }
        if(notWinterOnlyObj != null)
        {
            foreach (var val in notWinterOnlyObj)
            {
                if (val != null)
                {
                    val.SetActive(!config.holidayOnly);
                }
            }
        }
        buyButton.SetActive(!isSoldOut);

        name.langKey = config.GetLangKey();
        name.Refresh();
        winterOnlyName.langKey = config.GetLangKey();
        winterOnlyName.Refresh();
	}

	public void OnBuy() {
        // Sold-out state is read again rather than taken from the last Refresh, so a stale panel
        // is corrected and no cash is spent.
        bool isSoldOut = GameManager.Instance.User.christmasModel.IsSoldOut(index);
        if (isSoldOut)
        {
            soldOut.SetActive(isSoldOut);
            buyButton.SetActive(!isSoldOut);
            return;
        }
		// For example, with 40 cash and a cost of 50, nothing is deducted and the add-star box
		// opens.
		if (GameManager.Instance.User.christmasModel.Cash < config.cost) {
			PopupPanelManager.Current.ShowChristmasAddStarBox();
		} else {
			GameManager.Instance.User.christmasModel.ReduceCash(config.cost);
			if (config.isPreLevelGroup) {
                GameManager.Instance.User.GetAwardPreLevelGroup(TrackGotSource.EventFestivalA);
				Tracker.Instance.TrackChristmasShop(TrackChristmasShopAction.BuySucc, "StartProp-ColorBomb.1,StartProp-Square.1,StartProp-Stripe.1"
					, GameManager.Instance.User.christmasModel.Cash);
				// Each prop is activated, flown, then deactivated at once. On iPhone X the
				// color-bomb start prop uses the alternate curve.
				foreach (var pit in startPropGroup) {
					pit.gameObject.SetActive(true);
                    if (IphoneXAdapterManager.isIphoneX && pit.item.type == SysteItemType.StartProp && pit.startPropType == StartPropType.ColorBomb)
                    {
                        pit.customCurve = "PreLevelPropFly2";
                    }
                    pit.Fly ();
					pit.gameObject.SetActive(false);
				}
			} else {
                GameManager.Instance.User.GetAward(config.reward, TrackGotSource.EventFestivalA);
				Tracker.Instance.TrackChristmasShop(TrackChristmasShopAction.BuySucc, UserModel.GetSystemId(config.reward.type, config.reward.subType) + ".1"
					, GameManager.Instance.User.christmasModel.Cash);
                // The icon flies only when no cutscene follows this purchase.
                if (string.IsNullOrEmpty(config.cutscene)) {
                    FlyProp prop = icon.GetComponent<FlyProp>();
                    prop.item = config.reward;
                    prop.Fly();
                }
			}
			// Only skin rewards are marked sold out, at config.index minus one rather than this
			// item's index field.
			if (config.RewardIsSkin()) {
				GameManager.Instance.User.christmasModel.SoldOut(config.index - 1);
			}
            // This applies to both reward branches: the cutscene id is handed to the map manager
            // and this shop is hidden.
            if (!string.IsNullOrEmpty(config.cutscene)) {
                MapManager.Current.NextCutsceneId = config.cutscene;
                PopupPanelManager.Current.HideChristmasShop(shop);
            }
		}
	}
}
