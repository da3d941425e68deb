using EngineHost;
using QuabeRex.Actions;
using UnityEngine;
using Xunit;

public class ActionsTests
{
    private static int FramesFor(float seconds)
    {
        return Mathf.RoundToInt(seconds / Frames.Step);
    }

    [Fact]
    public void MoveDelayCallRunsInTurnOnTheFrameLoop()
    {
        Player.Reset();
        GameObject view = new GameObject("view");
        int calls = 0;
        // Built as a board command builds it: move the view to its cell, wait, then call back.
        view.RunActions(new MTMoveTo(0.2f, new Vector3(3, 4, 0), false), new MTDelayTime(0.1f), new MTCallFunc(() => calls++));

        Frames.Run(FramesFor(0.2f) - 1);
        Assert.NotEqual(new Vector3(3, 4, 0), view.transform.localPosition);
        Frames.Run(1);
        Assert.Equal(new Vector3(3, 4, 0), view.transform.localPosition);
        Frames.Run(FramesFor(0.1f) - 1);
        Assert.Equal(0, calls);
        Frames.Run(1);
        Assert.Equal(1, calls);
        Frames.Run(10);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void StoppedActionsNeverCallBack()
    {
        Player.Reset();
        GameObject view = new GameObject("view");
        int calls = 0;
        MTSequence tagged = new MTSequence(new MTDelayTime(0.1f), new MTCallFunc(() => calls++));
        tagged.Tag = 7;
        view.RunActions(tagged);
        view.RunActions(new MTDelayTime(0.1f), new MTCallFunc(() => calls += 10));

        view.StopAction(7);
        Frames.Run(FramesFor(0.1f));
        Assert.Equal(10, calls);

        view.RunActions(new MTDelayTime(0.1f), new MTCallFunc(() => calls++));
        view.StopAllActions();
        Frames.Run(FramesFor(0.2f));
        Assert.Equal(10, calls);
    }

    [Fact]
    public void SpeedTwoEndsInHalfTheFrames()
    {
        Player.Reset();
        GameObject view = new GameObject("view");
        MTSpeedState state = (MTSpeedState)view.RunAction(new MTSpeed(new MTMoveBy(0.4f, new Vector3(0, 2, 0)), 2));

        Frames.Run(FramesFor(0.2f));
        Assert.True(state.IsDone);
        Assert.Equal(new Vector3(0, 2, 0), view.transform.localPosition);
    }
}
