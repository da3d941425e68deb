using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The award of a deep link, exchanged with the server's stand-in: an unknown key's error box.</summary>
public class DeepLinkAwardTests
{
    [Fact]
    public void LinkWithAnUnknownKeyShowsTheAwardErrorOnTheMap()
    {
        Environment.SetEnvironmentVariable("GAME_DEEP_LINK", "matchington://award?key=abc");
        try
        {
            using (new SaveFolder())
            using (new GameServerStandIn())
            {
                World.Launch();
                World.RunUntil(() => UnityEngine.Object.FindObjectOfType<DeepLinkAwardErrorBox>() != null);
                DeepLinkAwardErrorBox box = UnityEngine.Object.FindObjectOfType<DeepLinkAwardErrorBox>();
                Assert.Equal("This gift could not be collected. Please try again later.", box.textLangMsg.GetComponent<Text>().text);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DEEP_LINK", null);
        }
    }
}
