using EngineHost;
using Xunit;

/// <summary>Unlimited start props (the timed free boosters that awards give) kept over a restart: user.db's
/// UnlimitedStartPropModel is read back into its three items (before, a loaded user's items were never made, so the
/// time was dropped and every read of it logged "[UnlimitedStartPropModel]GetRemainTime").</summary>
[Collection("Engine")]
public class UnlimitedStartPropTests : LaunchedGame
{
    [Fact]
    public void ItsTimeIsKeptOverARestart()
    {
        Frames.Run(300);
        GameManager.Instance.User.GetDataModel<UnlimitedStartPropModel>().AddTime(StartPropType.Stripe, 3600, TrackGotSource.none);
        Player.Quit();
        World.Launch();
        Assert.True(GameManager.Instance.User.GetDataModel<UnlimitedStartPropModel>().GetRemainTime(StartPropType.Stripe) > 3000);
    }
}
