/*
 * A popup shop that builds one row per configured Christmas item by cloning a template row. While
 * shown, it publishes itself through a static field so other panels can close it. It hides itself
 * when the Christmas state leaves FirstCutScenePlayed, unless it is mid show or hide, and each
 * show logs a shop entry with the player's event cash.
 */
using UnityEngine;

public class ChristmasShop : PopupPanel {

    /// <summary>
    /// Set when the show effect starts and cleared when the hide effect starts; null means no shop
    /// is up.
    /// </summary>
    public static ChristmasShop instance;

    /// <summary>
    /// The template row, also used as item 0; its parent, scale and rotation are copied onto each
    /// clone.
    /// </summary>
    public ChristmasShopItem firstItem;

    [SerializeField]
    public ChristmasShopItem[] items;
    protected override void Awake()
    {
        base.Awake();
        QuabeRex.EventManager.RegisterEvent<ChristmasModel.State, ChristmasModel.State>("CHRISTMAS_STATE_CHANGED", ChristmasEventStateChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        QuabeRex.EventManager.UnregisterEvent<ChristmasModel.State, ChristmasModel.State>("CHRISTMAS_STATE_CHANGED", ChristmasEventStateChanged);
    }

    private void ChristmasEventStateChanged(ChristmasModel.State preState, ChristmasModel.State state)
    {
        // A state change during a show or hide transition is ignored, so no hide is requested
        // while the panel is animating.
        if (IsShowingOrHiding())
        {
            return;
        }

        if (state != ChristmasModel.State.FirstCutScenePlayed)
        {
            PopupPanelManager.Current.HideChristmasShop(this);
        }
    }

    public override bool CanEscape()
    {
		if (!base.CanEscape ())
		{
			return false;
		}
		else
		{
	        OnClose();
	        return true;
		}
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        instance = this;
        
        // The row count follows the config. For example, 5 configured items gives the template
        // refreshed with index 0 plus four clones refreshed with 1 to 4. Clones are parented
        // without keeping world position, so they lay out under the template's parent.
        items = new ChristmasShopItem[ChristmasConfig.Current.items.Length];
        firstItem.Refresh(0);
        items[0] = firstItem;
        for (int i = 1; i < items.Length; ++i)
        {
            ChristmasShopItem obj = Instantiate(firstItem);
            obj.Refresh(i);
            items[i] = obj;
            obj.transform.SetParent(firstItem.transform.parent, false);
            obj.transform.localScale = firstItem.transform.localScale;
            obj.transform.localRotation = firstItem.transform.localRotation;
        }
        Tracker.Instance.TrackChristmasShop(TrackChristmasShopAction.EnterShop, string.Empty, QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.Cash);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        instance = null;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideChristmasShop(this);
    }
}
