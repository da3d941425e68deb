using CinemaDirector;
using EngineHost;
using Spine.Unity;
using TALBELOR;
using UnityEngine;
using Xunit;

// The map's animations, cutscenes and paths (Spine, Cinema Director), through the game's code.
[Collection("Engine")]
public class LibsTests
{
    public LibsTests()
    {
        Player.Reset();
    }

    [Fact]
    public void FishPlaysAnotherAnimationWhenOneCompletes()
    {
        GameObject fish = new GameObject("fish");
        SkeletonAnimation anim = fish.AddComponent<SkeletonAnimation>();
        fish.AddComponent<MapFish>();
        Frames.Run(1);
        string first = anim.AnimationName;
        Assert.Contains(first, new MapFish().AnimName);

        Frames.Run(20);
        Assert.Equal(first, anim.AnimationName);

        Frames.Run(20);
        Assert.NotEqual(first, anim.AnimationName);
    }

    // A cutscene with one actor track group holding an actor item at fireTime.
    static Cutscene MakeCutscene(GameObject actor, float fireTime, out DisableGameObject item)
    {
        GameObject cutscene = new GameObject("cutscene");
        GameObject group = new GameObject("group");
        group.transform.SetParent(cutscene.transform);
        group.AddComponent<ActorTrackGroup>().Actor = actor.transform;
        GameObject track = new GameObject("track");
        track.transform.SetParent(group.transform);
        track.AddComponent<TimelineTrack>();
        GameObject itemObject = new GameObject("disable");
        itemObject.transform.SetParent(track.transform);
        item = itemObject.AddComponent<DisableGameObject>();
        item.Firetime = fireTime;
        return cutscene.AddComponent<Cutscene>();
    }

    [Fact]
    public void PauseCutsceneHoldsTheOtherCutsceneUntilResumed()
    {
        GameObject actor = new GameObject("actor");
        DisableGameObject item;
        Cutscene target = MakeCutscene(actor, 1f, out item);
        GameObject pauser = new GameObject("pauser");
        pauser.AddComponent<PauseCutscene>().cutscene = target;
        Cutscene outer = pauser.AddComponent<Cutscene>();

        target.Play();
        outer.Play();
        Frames.Run(40);
        Assert.Equal(Cutscene.CutsceneState.Paused, target.State);
        Assert.True(actor.activeSelf);

        target.Resume();
        Frames.Run(40);
        Assert.False(actor.activeSelf);
    }

    [Fact]
    public void PathPercentsFollowTheLengthAlongThePath()
    {
        GameObject path = new GameObject("path");
        foreach (float x in new[] { 0f, 1f, 3f })
        {
            GameObject point = new GameObject("point");
            point.transform.SetParent(path.transform);
            point.transform.position = new Vector3(x, 0f, 0f);
        }

        float[] percents = path.AddComponent<WPath>().GetPointPercents();

        Assert.Equal(0f, percents[0], 4);
        Assert.Equal(1f / 3f, percents[1], 3);
        Assert.Equal(1f, percents[2], 4);
    }
}
