using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The sales as a player meets them on the map. PromotionManager's own: the new-neighbour sale (data/config
/// NewNeighbourSaleConf: one level passed, 1800 seconds; IAPConf newneighborsale99 at 0.99, 300 coins) and the
/// good-neighbour coin sale (CommonConf: one level passed, under 1000 coins; GoodNeighbourIAPConf's grade-0 gift
/// goodneighbour099 at 0.99, 150 coins, for 1800 seconds), both opened once level 1 is won.</summary>
[Collection("Engine")]
public class SalesTests : LaunchedGame
{
    [Fact]
    public void NewNeighbourSaleOpensAtItsLevelAnUnpaidBuyGrantsNothingAndItClosesAfterItsDuration()
    {
        // a new user has passed no level: no sale
        Assert.Null(Object.FindObjectOfType<NewNeighbourActivityEntry>());

        WinLevelOne();
        // the good-neighbour box comes first (PromotionCommon's order); closed, the new-neighbour popup follows
        for (int i = 0; i < 900 && Object.FindObjectOfType<CoinSaleGiftBoxPop>() == null; i++) Frames.Run(1);
        Object.FindObjectOfType<CoinSaleGiftBoxPop>().Close();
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

    [Fact]
    public void GoodNeighbourCoinSaleOpensForAUserUnderItsCoinsAndAnUnpaidBuyGrantsNothing()
    {
        Assert.Null(Object.FindObjectOfType<HopUIDiamondGiftEntry>());

        WinLevelOne();
        for (int i = 0; i < 900 && Object.FindObjectOfType<CoinSaleGiftBoxPop>() == null; i++) Frames.Run(1);
        CoinSaleGiftBoxPop box = Object.FindObjectOfType<CoinSaleGiftBoxPop>();
        Assert.NotNull(box);
        Assert.NotNull(Object.FindObjectOfType<HopUIDiamondGiftEntry>());
        Assert.Equal("com.matchington.mansion.goodneighbour099", PromotionGoodNeighbour.Instance.CurrentGift.iapKey);
        Assert.Equal("$0.99", box.Price2.text);
        Assert.Equal("150", box.Gold.text);

        int cash = GameManager.Instance.User.Cash;
        box.Purchase();
        Frames.Run(60);
        Assert.Equal("The purchase did not go through.", Object.FindObjectOfType<PurchasePromptBox>().GetComponentInChildren<Text>().text);
        Assert.Equal(cash, GameManager.Instance.User.Cash);
        Assert.True(PromotionGoodNeighbour.Instance.IsOpen);
    }

    // Level 1 of the data from the map's play button (LevelEndTests), won by swaps that match its reds, back to the map.
    static void WinLevelOne()
    {
        LevelController level = LevelEndTests.PlayLevelOne();
        for (int i = 0; i < 3 && !GameManager.Instance.User.LevelStatus.IsPass; i++)
        {
            for (int f = 0; f < 600 && !level.IsOperatable(); f++) Frames.Run(1);
            if (level.PlayStep != LevelPlayStep.Playing) break;
            LevelEndTests.Swap(level, Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange).Exists(pair => LevelEndTests.IsRed(pair.activeMatchInfo) || LevelEndTests.IsRed(pair.passiveMatchInfo)));
        }
        for (int i = 0; i < 900 && Object.FindObjectOfType<UILevelReward>() == null; i++) Frames.Run(1);
        Object.FindObjectOfType<UILevelReward>().OnClick();
        for (int i = 0; i < 900 && !(Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene()); i++) Frames.Run(1);
    }
}
