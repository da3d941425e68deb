using System.Collections.Generic;
using EngineHost;
using QuabeRex.Utils;
using UnityEngine;
using UnMatch;
using Xunit;

// The engine's math, random, animation, physics and navigation stand-ins, through the first commit's code.
[Collection("Engine")]
public class MathTests
{
    public MathTests()
    {
        Player.Reset();
    }

    [Fact]
    public void HexColourGoesThroughColor32()
    {
        Color c = ColorUtil.HexToColor(0x336699);

        Assert.Equal(0x33 / 255f, c.r, 5);
        Assert.Equal(0x66 / 255f, c.g, 5);
        Assert.Equal(0x99 / 255f, c.b, 5);
        Assert.Equal(1f, c.a);
    }

    [Fact]
    public void ShuffleRepeatsFromTheSameSeed()
    {
        List<int> first = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        List<int> second = new List<int>(first);

        UnityEngine.Random.InitState(42);
        first.Shuffle();
        UnityEngine.Random.InitState(42);
        second.Shuffle();

        Assert.Equal(first, second);
        List<int> sorted = new List<int>(first);
        sorted.Sort();
        Assert.Equal(new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, sorted);
    }

    [Fact]
    public void SortingOrderComesFromTheZoneColliderAbove()
    {
        GameObject zone = new GameObject("zone_7");
        zone.transform.position = new Vector3(0f, 400f, 0f);
        zone.AddComponent<BoxCollider>().size = new Vector3(10f, 2f, 10f);
        MapSortingOrderItem item = new GameObject("item").AddComponent<MapSortingOrderItem>();
        item.orderOffset = 2;

        Assert.Equal(9, item.CurrOrder());

        zone.transform.position = new Vector3(50f, 400f, 0f);
        Assert.Equal(2, item.CurrOrder());
    }

    [Fact]
    public void CharacterWalksToItsTargetAndStops()
    {
        GameObject walker = new GameObject("walker");
        CharacterMovement movement = walker.AddComponent<CharacterMovement>();
        Frames.Run(1);
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(3f, 0f, 4f);

        movement.MoveTo(target);
        Assert.False(movement.IsDone());

        Frames.Run(120);

        Assert.True(movement.IsDone());
        Assert.Equal(0f, Vector3.Distance(walker.transform.position, target.position), 3);
    }

    [Fact]
    public void EffectiveStateIsTheStateLastPlayed()
    {
        Animator animator = new GameObject("hero").AddComponent<Animator>();

        animator.Play("Swim");
        Assert.True(animator.GetEffectiveAnimatorStateInfo(0).IsName("Swim"));

        animator.Play(Animator.StringToHash("Idle"), 0, 0f);
        AnimatorStateInfo info = animator.GetEffectiveAnimatorStateInfo(0);
        Assert.True(info.IsName("Idle"));
        Assert.False(info.IsName("Swim"));
    }
}
