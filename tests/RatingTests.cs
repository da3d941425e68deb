using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rating box: the cat's spine, rate us goes to the store and counts the rating.</summary>
public class RatingTests : LaunchedGame
{
    [Fact]
    public void RateUsOpensTheStoreAndCountsTheRating()
    {
        int errors = Player.ErrorCount;
        PopupPanelManager.Current.ShowEvaluationBox();
        Frames.Run(60);
        EvaluationBox box = Object.FindObjectOfType<EvaluationBox>();
        // the cat's UI spine (CharacterSpine/C4) in its rating skin, with no error logged
        Spine.Unity.SkeletonGraphic cat = box.cat.GetSpine();
        Assert.Equal("C4_UI_Rating_OneStar", cat.Skeleton.Skin.Name);
        Assert.Equal("still", cat.AnimationState.GetCurrent(0).Animation.Name);
        Assert.Equal(errors, Player.ErrorCount);
        Assert.Equal("Do you enjoy the game? Please rate us!", box.transform.Find("text").GetComponent<Text>().text);
        int times = GameManager.Instance.User.RateStatus.Times;
        box.OnRateUsClicked();
        Frames.Run(60);
        Assert.Null(Object.FindObjectOfType<EvaluationBox>());
        Assert.Contains("market://details?id=" + Application.identifier, Player.OpenedUrls);
        Assert.Equal(times + 1, GameManager.Instance.User.RateStatus.Times);
    }
}
