using System;
using Xunit;

/// <summary>Application.internetReachability as the game's connectivity check (NetworkStatus) reads it.</summary>
[Collection("Engine")]
public class ReachabilityTests : LaunchedGame
{
    [Fact]
    public void TheNetworkIsReachableOnlyWhileTheGamesRequestsGoToALoopbackAddress()
    {
        Assert.False(NetworkStatus.Instance.IsConnectivity);
        try
        {
            Environment.SetEnvironmentVariable("GAME_HTTP_BASE", "http://127.0.0.1:1");
            Assert.True(NetworkStatus.Instance.IsConnectivity);
            NetworkStatus.Instance.UpdateConnectType();
            Assert.Equal(NetworkStatusConnectType.Wifi, NetworkStatus.Instance.ConnectType);
            Environment.SetEnvironmentVariable("GAME_HTTP_BASE", "http://example.invalid");
            Assert.False(NetworkStatus.Instance.IsConnectivity);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_HTTP_BASE", null);
        }
    }
}
