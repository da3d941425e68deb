using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The award of a deep link that the server does not know: its error box on the map.</summary>
public class DeepLinkAwardErrorTests
{
    [Fact]
    public void LinkWithAnUnknownKeyShowsTheAwardErrorOnTheMap()
    {
        Environment.SetEnvironmentVariable("GAME_DEEPLINK", GameNames.Link("award?key=abc"));
        try
        {
            using (new SaveFolder())
            using (new ServerStandIn(ServerStandIn.NoActivities))
            {
                World.Launch();
                World.RunUntil(() => UnityEngine.Object.FindObjectOfType<DeepLinkAwardErrorBox>() != null);
                DeepLinkAwardErrorBox box = UnityEngine.Object.FindObjectOfType<DeepLinkAwardErrorBox>();
                Assert.Equal("This gift could not be collected. Please try again later.", box.textLangMsg.GetComponent<Text>().text);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DEEPLINK", null);
        }
    }
}
