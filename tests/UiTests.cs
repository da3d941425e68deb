using System.Collections.Generic;
using EngineHost;
using LevelEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The host's click, drag and type reaching the game's UI code through the UI stand-in.</summary>
[Collection("Engine")]
public class UiTests
{
    public UiTests()
    {
        Player.Reset();
    }

    private static GameObject UiObject(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    private static GameObject Canvas()
    {
        GameObject canvas = UiObject("Canvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        return canvas;
    }

    [Fact]
    public void TypedEmojiAreDroppedByInputEmojiFilter()
    {
        GameObject go = UiObject("Name", Canvas().transform);
        InputField field = go.AddComponent<InputField>();
        go.AddComponent<InputEmojiFilter>();
        Frames.Run(1);
        string ended = null;
        field.onEndEdit.AddListener(s => ended = s);

        Assert.True(InputFeed.Type("Name", "Ann\U0001F600a"));
        Assert.Equal("Anna", field.text);
        Assert.Equal("Anna", ended);
    }

    [Fact]
    public void DragOnScrollRectCentralizeMovesOnAndSettlesWithTheNextItemCentred()
    {
        GameObject view = UiObject("List", Canvas().transform);
        ((RectTransform)view.transform).sizeDelta = new Vector2(400, 200);
        view.AddComponent<UIRaycast>();
        RectTransform content = (RectTransform)UiObject("Content", view.transform).transform;
        content.sizeDelta = new Vector2(1200, 200);
        content.pivot = new Vector2(0f, 0.5f);
        content.anchoredPosition = new Vector2(-200, 0);
        for (int i = 0; i < 3; i++)
        {
            RectTransform item = (RectTransform)UiObject("Item" + i, content).transform;
            item.anchorMin = item.anchorMax = new Vector2(0f, 0.5f);
            item.sizeDelta = new Vector2(400, 200);
            item.anchoredPosition = new Vector2(200 + 400 * i, 0);
        }
        ScrollRectCentralize scroll = view.AddComponent<ScrollRectCentralize>();
        scroll.content = content;
        scroll.vertical = false;
        Frames.Run(1);

        // The list is centred on the 1080 x 1920 screen; a 250 pixel swipe to the left is less than
        // half an item, and the swipe's direction picks the next item all the same.
        Assert.True(InputFeed.Drag(600, 960, 350, 960));
        Assert.Equal(-450f, content.anchoredPosition.x, 0);
        Frames.Run(120);
        Assert.Equal(-600f, content.anchoredPosition.x, 0);
    }

    [Fact]
    public void TurningTheScreenSwapsTheReferenceAxesOfCanvasScalarAdapter()
    {
        GameObject canvas = Canvas();
        CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1080, 1920);
        canvas.AddComponent<CanvasScalarAdapter>();
        Frames.Run(1);
        try
        {
            Screen.SetResolution(1920, 1080, true);
            Frames.Run(1);
            Assert.Equal(new Vector2(1920, 1080), scaler.referenceResolution);
        }
        finally
        {
            Screen.SetResolution(1080, 1920, true);
        }
    }
}

/// <summary>The level's bottom bar as the host builds it: a locked booster's tap shows the tip of the level that unlocks it.</summary>
public class LevelBottomBarTests : LaunchedGame
{
    [Fact]
    public void ALockedBoostersTapShowsTheLevelThatUnlocksItAndNoTipShowsBefore()
    {
        MapLevel.Play();
        Assert.Empty(System.Array.FindAll(Object.FindObjectsOfType<Text>(), t => t.name == "_lockTips"));
        Assert.True(InputFeed.Click("Broom"));
        Frames.Run(5);
        Assert.Equal("Unlocks at level 18", GameObject.Find("Broom/_lockTips").GetComponent<Text>().text);
    }
}
