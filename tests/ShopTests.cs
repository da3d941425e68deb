using System;
using System.IO;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The coin shop as the player reaches it from the map's coin view, and boosters bought with coins.</summary>
[Collection("Engine")]
public class ShopTests : IDisposable
{
    private readonly string _saveDir = Path.Combine(Path.GetTempPath(), "shop-test-" + Guid.NewGuid().ToString("N"));

    public ShopTests()
    {
        Directory.CreateDirectory(_saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", _saveDir);
        World.Launch();
    }

    public void Dispose()
    {
        LevelEditor.LevelEditorController.testLevelConf = null;
        Player.Reset();
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
        Directory.Delete(_saveDir, true);
    }

    [Fact]
    public void ShopOpensFromTheCoinPlusWithItsConfigItemAndAnUnpaidBuyEndsFailedWithNoCoins()
    {
        int cash = GameManager.Instance.User.Cash;

        // The coin view's plus button (data/config: one shop row, 100 coins at 1.99).
        GameObject.Find("goldPropertyView").GetComponent<GoldPropertyView>().OnGoldPlusClick();
        Frames.Run(60);
        DiamondShopBox shop = UnityEngine.Object.FindObjectOfType<DiamondShopBox>();
        Assert.NotNull(shop);
        DiamondShopItem item = Array.Find(shop.GetComponentsInChildren<DiamondShopItem>(), i => i.gameObject.activeInHierarchy);
        Assert.Equal("$1.99", item.price.text);
        Assert.Equal("100", item.transform.Find("Num/NumText").GetComponent<Text>().text);

        // The row's buy button: the store answers unpaid.
        item.OnBuy();
        Frames.Run(60);
        PurchasePromptBox prompt = UnityEngine.Object.FindObjectOfType<PurchasePromptBox>();
        Assert.NotNull(prompt);
        Assert.Equal("The purchase did not go through.", prompt.GetComponentInChildren<Text>().text);
        Assert.False(DiamondShopBox.IsBuying);
        Assert.Equal(cash, GameManager.Instance.User.Cash);
    }

    [Fact]
    public void BoosterBoughtWithCoinsFromTheBottomBarSpendsItsPriceAndCountsTheBooster()
    {
        UserModel user = GameManager.Instance.User;
        user.LevelStatus.Reset(6);
        int cash = user.Cash;
        BoostersTests.PlayTestLevel();

        // No spoon left: its button opens the buy box (data/config PropConf: one spoon for 60 coins).
        Assert.Equal(0, user.GetProp(PropsType.Spoon, true));
        LevelBottomBarItem spoon = BoostersTests.BarItem(PropsType.Spoon);
        spoon.OnCliked();
        Frames.Run(60);
        PropBuyBox box = UnityEngine.Object.FindObjectOfType<PropBuyBox>();
        Assert.Equal("60", box.buttonText.text);
        box.OnBuyItem();
        Frames.Run(60);

        Assert.Equal(cash - 60, user.Cash);
        Assert.Equal(1, user.GetProp(PropsType.Spoon, true));
        Assert.True(spoon.numBg.activeSelf);
    }
}
