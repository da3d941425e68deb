using Xunit;

/// <summary>The lives on the map's top bar: UserInfo's energy view shows the hearts and their refill time.</summary>
public class MapLivesTests : LaunchedGame
{
    [Fact]
    public void TheMapShowsTheHeartsOfANewPlayerFull()
    {
        EnergyPropertyView view = Assert.IsType<EnergyPropertyView>(UserInfo.Current.energyPropertyView);
        Assert.Equal(CommonConfig.energyMax.ToString(), view.heartNum.text);
        Assert.Equal("Full", view.heartCoolDown.text);
        Assert.False(view.unlimitedEnergyIcon.gameObject.activeSelf);
    }
}
