using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The piggy bank (SaveMoney_B) as its server's schedule runs it from a minute ago for a week: a level won saves
/// its coins into the bank (ten times the level's coins), shown in the level's piggy box; one level stays below the first target.</summary>
[Collection("Engine")]
public class PiggyBankTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("SaveMoney_B", 1014, 10080));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ALevelWonSavesItsCoinsInTheBank()
    {
        var model = (SaveMoneyActivityUserModel)PromotionSaveMoney.Instance.userModel;
        Assert.Equal(0, model.curMoneyCount);
        Assert.True(InputFeed.Click("PiggyBank_Buypoup/closeBtn"));
        Frames.Run(60);

        LevelController level = LevelEndTests.PlayLevelOne();
        LevelEndTests.Swap(level, true);
        bool boxShown = false;
        for (int i = 0; i < 900 && UnityEngine.Object.FindObjectOfType<UILevelReward>() == null; i++)
        {
            boxShown |= UnityEngine.Object.FindObjectOfType<PiggyLevelReward>() != null;
            Frames.Run(1);
        }
        Assert.True(boxShown);
        // the level's coin reward, ten times over
        Assert.Equal(LevelTopBar.Current.CoinReward * 10, model.curMoneyCount);
        Assert.True(model.curMoneyCount < SaveMoneyConfig.Instance.staticItem.firstTargetCount);
        Assert.False(model.firstTargetArrive);
    }
}
