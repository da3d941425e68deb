using System;
using System.Collections.Generic;
using System.IO;
using EngineHost;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnMatch;
using Xunit;

// The engine's math, curve, texture, physics, navigation and network stand-ins, through the
// game's code.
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
        target.rotation = Quaternion.Euler(0f, 90f, 0f);

        movement.MoveTo(target);
        Assert.False(movement.IsDone());

        Frames.Run(120);

        Assert.True(movement.IsDone());
        Assert.Equal(target.rotation, walker.transform.rotation);
    }

    [Fact]
    public void CountingEndsAtTheTargetAndCallsBack()
    {
        GameObject go = new GameObject("count");
        Text text = go.AddComponent<Text>();
        CountingNumber counter = go.AddComponent<CountingNumber>();
        bool ended = false;

        counter.ChangeTo(0, 100, 36 * Frames.Step, () => ended = true);
        Frames.Run(9);
        Assert.False(ended);
        Frames.Run(30);
        Assert.Equal("100", text.text);
        Assert.True(ended);
    }

    [Fact]
    public void TrimCutsTheTransparentBorder()
    {
        Texture2D source = new Texture2D(8, 6);
        Color[] pixels = new Color[8 * 6];
        for (int y = 1; y <= 4; y++)
            for (int x = 2; x <= 5; x++)
                pixels[y * 8 + x] = x == 2 && y == 1 ? Color.red : Color.white;
        source.SetPixels(pixels);

        Texture2D trimmed = ImageUtil.TrimTexture2D(source, false);

        Assert.Equal(4, trimmed.width);
        Assert.Equal(4, trimmed.height);
        Assert.Equal(Color.red, trimmed.GetPixel(0, 0));
        Assert.Equal(Color.white, trimmed.GetPixel(3, 3));
    }

    [Fact]
    public void CountryCheckWithoutAServerBansNobody()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "math-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            BanChecker checker = new GameObject("ban").AddComponent<BanChecker>();
            checker.Init("ban_" + Guid.NewGuid().ToString("N"), "KP");
            Frames.Run(2);

            Assert.False(checker.IsBan());
            Assert.Null(checker.CurrCountryCode);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }

    [Fact]
    public void CountryCheckBansTheCountryALocalServerNames()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "math-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        string askedPath = null;
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            using (new LocalServer((path, body) => { askedPath = path; return "KP"; }))
            {
                BanChecker checker = new GameObject("ban").AddComponent<BanChecker>();
                checker.Init("ban_" + Guid.NewGuid().ToString("N"), "KP");
                Frames.Run(2);

                Assert.True(checker.IsBan());
                Assert.Equal("KP", checker.CurrCountryCode);
                Assert.Equal("/country.do", askedPath);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }
}
