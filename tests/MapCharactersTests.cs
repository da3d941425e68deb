using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The map's characters and its cat: loaded with the Doorway's points, they walk between them, and a tap on
/// a character plays its answer (ClickFeedbackConfig), a speech bubble over its head.</summary>
public class MapCharactersTests : LaunchedGame
{
    [Fact]
    public void TheCharactersWalkBetweenTheirPointsAndATapShowsABubble()
    {
        MapCharactorObject c1 = MapManager.Current.GetMapCharactorObject("C1");
        MapCharactorObject c2 = MapManager.Current.GetMapCharactorObject("C2");
        Assert.NotNull(c1);
        Assert.NotNull(c2);
        MapAnimal3D cat = Object.FindObjectOfType<MapAnimal3D>();
        Assert.NotNull(cat);
        Vector3 c1At = c1.transform.position, c2At = c2.transform.position, catAt = cat.transform.position;
        bool c1Moved = false, c2Moved = false, catMoved = false;
        for (int i = 0; i < 300; i++)
        {
            Frames.Run(1);
            c1Moved |= c1.transform.position != c1At;
            c2Moved |= c2.transform.position != c2At;
            catMoved |= cat.transform.position != catAt;
        }
        Assert.True(c1Moved && c2Moved && catMoved);

        World.RunUntil(() => c1.CanClick(), 300);
        Assert.True(InputFeed.Click("C1"));
        Frames.Run(10);
        // the bubble over its head (BubbleExtension keeps one a head)
        SpeechBubble bubble = c1.headRoot.Bubble<SpeechBubble>();
        Assert.True(bubble.IsActive);
        Assert.Equal("Hello there!", bubble.GetComponentInChildren<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheCatWalksToEachOfItsThreeSpotsWhereThePrefabPlacesThem()
    {
        Transform cat = Object.FindObjectOfType<MapAnimal3D>().transform;
        Vector3[] spots = { new Vector3(-3f, 0f, 3f), new Vector3(2f, 0f, 4f), new Vector3(4f, 0f, -2f) };
        bool[] reached = new bool[spots.Length];
        World.RunUntil(() =>
        {
            for (int i = 0; i < spots.Length; i++) reached[i] |= (cat.position - spots[i]).magnitude < 0.1f;
            return System.Array.TrueForAll(reached, r => r);
        }, 9000);
        Assert.All(reached, Assert.True);
    }

    [Fact]
    public void TheCatPlaysItsIdlesInTurnWithNoError()
    {
        Animator cat = Object.FindObjectOfType<MapAnimal3D>().GetComponent<Animator>();
        int errors = Player.ErrorCount;
        bool idle = false, sat = false;
        for (int i = 0; i < 6000 && !(idle && sat); i++)
        {
            Frames.Run(1);
            idle |= cat.GetCurrentAnimatorStateInfo(0).IsName("Idle");
            sat |= cat.GetCurrentAnimatorStateInfo(0).IsName("Sit");
        }
        Assert.True(idle && sat);
        Assert.Equal(errors, Player.ErrorCount);
    }
}
