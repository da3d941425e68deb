using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The sales as a player meets them on the map: the new-neighbour sale that PromotionManager opens by itself
/// (data/config NewNeighbourSaleConf: one level passed, 1800 seconds; IAPConf newneighborsale99 at 0.99, 300 coins).</summary>
[Collection("Engine")]
public class SalesTests : LaunchedGame
{
    [Fact]
    public void NewNeighbourSaleOpensAtItsLevelAnUnpaidBuyGrantsNothingAndItClosesAfterItsDuration()
    {
        // a new user has passed no level: no sale
        Assert.Null(Object.FindObjectOfType<NewNeighbourActivityEntry>());

        WinLevelOne();
        for (int i = 0; i < 900 && Object.FindObjectOfType<NewNeighbourActivityMainUI>() == null; i++) Frames.Run(1);
        NewNeighbourActivityMainUI popup = Object.FindObjectOfType<NewNeighbourActivityMainUI>();
        Assert.NotNull(popup);
        Assert.NotNull(Object.FindObjectOfType<NewNeighbourActivityEntry>());
        Assert.Equal("$0.99", popup.textPrice.text);
        Assert.Equal("300", popup.textGoldCount.text);

        // the buy button: the store answers unpaid, nothing is granted and the sale stays open
        int cash = GameManager.Instance.User.Cash, spoons = GameManager.Instance.User.GetProp(PropsType.Spoon, true);
        popup.purchaseBtn.onClick.Invoke();
        Frames.Run(60);
        Assert.Equal("The purchase did not go through.", Object.FindObjectOfType<PurchasePromptBox>().GetComponentInChildren<Text>().text);
        Assert.Equal(cash, GameManager.Instance.User.Cash);
        Assert.Equal(spoons, GameManager.Instance.User.GetProp(PropsType.Spoon, true));
        Assert.True(PromotionNewNeighbour.Instance.IsOpen);

        // its duration later the sale has closed and its entry is gone
        Frames.Run(1800 * 30 + 60);
        Assert.False(PromotionNewNeighbour.Instance.IsOpen);
        Assert.Null(Object.FindObjectOfType<NewNeighbourActivityEntry>());
    }

    // Level 1 of the data from the map's play button, won by the swap of the README's try, back to the map.
    static void WinLevelOne()
    {
        Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        Object.FindObjectOfType<LevelStart>().OnPlay();
        Frames.Run(900);
        InputFeed.Drag(784.6875f, 1028.0625f, 840.9375f, 1028.0625f);
        for (int i = 0; i < 900 && Object.FindObjectOfType<UILevelReward>() == null; i++) Frames.Run(1);
        Object.FindObjectOfType<UILevelReward>().OnClick();
        for (int i = 0; i < 900 && !(Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene()); i++) Frames.Run(1);
    }
}
