/*
 * Map-screen button for the Easter event. Awake registers it as the static Instance, which the
 * controller and flying eggs use to show, hide and target it. When the event closes, it clears the
 * counter's pending delays and redraws the bar; a click opens the main panel.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// 复活节活动入口
/// </summary>
public class EasterDayActivityEntry : ActivityEntry
{
    public EasterDayActivityEntryEggCounter counter;

    public static EasterDayActivityEntry Instance
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();
        
        Instance = this;

        EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);

        // isPlayingAnim is shared with the flying eggs, which set it during flights and clear it
        // when the last one is destroyed.
        isPlayingAnim = false;
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.EasterDay)
        {
            counter.ClearDelayValues();
            counter.UpdateProgressBar();
        }
    }

    public void OnDestroy()
    {
        EventManager.UnregisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);

        isPlayingAnim = false;
    }

    public override void OnClick()
    {
        base.OnClick();

        PopupPanelManager.Current.ShowEasterDayActivityMainUI(false);
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.EasterDay;
    }
}
