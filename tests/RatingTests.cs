using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rating box: rate us goes to the store and counts the rating.</summary>
public class RatingTests : LaunchedGame
{
    [Fact]
    public void RateUsOpensTheStoreAndCountsTheRating()
    {
        PopupPanelManager.Current.ShowEvaluationBox();
        Frames.Run(60);
        EvaluationBox box = Object.FindObjectOfType<EvaluationBox>();
        Assert.Equal("Do you enjoy the game? Please rate us!", box.transform.Find("text").GetComponent<Text>().text);
        int times = GameManager.Instance.User.RateStatus.Times;
        box.OnRateUsClicked();
        Frames.Run(60);
        Assert.Null(Object.FindObjectOfType<EvaluationBox>());
        Assert.Contains("market://details?id=" + Application.identifier, Player.OpenedUrls);
        Assert.Equal(times + 1, GameManager.Instance.User.RateStatus.Times);
    }
}
