using EngineHost;
using UnityEngine;
using Xunit;

// The orphans part: what the engine stand-in's Instantiate keeps of a component's fields.
[Collection("Engine")]
public class OrphansTests
{
    public OrphansTests()
    {
        Player.Reset();
    }

    [Fact]
    public void InstantiateKeepsTheCurveSetOnTheTemplate()
    {
        GameObject template = new GameObject("bar");
        template.SetActive(false);
        ScaleProgressBar bar = template.AddComponent<ScaleProgressBar>();
        bar._curves = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 2f), new Keyframe(1f, 1f));

        ScaleProgressBar copy = Object.Instantiate(template).GetComponent<ScaleProgressBar>();

        Assert.NotSame(bar._curves, copy._curves);
        Assert.Equal(3, copy._curves.length);
        Assert.Equal(bar._curves.Evaluate(0.3f), copy._curves.Evaluate(0.3f));
    }
}
