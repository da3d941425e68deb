using System.Reflection;
using Xunit;

/// <summary>The launch's own map entry: the map-entry events that the loading screen raises on later entries.</summary>
public class LaunchTests : LaunchedGame
{
    [Fact]
    public void FirstMapAfterLaunchRaisesTheMapEntryEvents()
    {
        // PromotionManager starts its sale timers on BeforeEnterMapAnimEvent
        FieldInfo entered = typeof(PromotionManager).GetField("_enteredMapScene", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True((bool)entered.GetValue(PromotionManager.Instance));
        // ActivityManager may refresh its activities once the map is entered
        FieldInfo canRefresh = typeof(ActivityManager).GetField("_canRefresh", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True((bool)canRefresh.GetValue(ActivityManager.Instance));
    }
}
