using System;
using System.IO;
using EngineHost;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The coin shop as the player reaches it from the map's coin view.</summary>
[Collection("Engine")]
public class ShopTests
{
    [Fact]
    public void ShopOpensFromTheCoinPlusWithItsConfigItemAndAnUnpaidBuyEndsFailedWithNoCoins()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "shop-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            World.Launch();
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
        finally
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }
}
