/*
 * Quit confirmation for the juicer activity level. On show it hides the three color counters, then
 * shows each color found in the level log's juicer counts with an X prefix, so a red count of 12
 * shows X12. It tracks a give-up event with action 0 on show, 1 on keep playing and 2 on close,
 * each time with the element string and the juicer activity ID.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine.UI;

/// <summary>
/// 果汁抽象活动统计埋点。
/// </summary>
public class JuicerLevelQuitConfirm: LevelActivityQuitConfirm
{
    public Text textRed;
    public Text textYellow;
    public Text textGreen;
    
    public static void Show()
    {
        // Show and Hide both build this type's default anim info through the popup manager.
        PopupPanelManager.Current.ShowBox(PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(JuicerLevelQuitConfirm)));
    }

    public static void Hide(PopupPanel panel)
    {
        panel.HidePopupPanel(PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(JuicerLevelQuitConfirm)));
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        textRed.transform.parent.gameObject.SetActive(false);
        textYellow.transform.parent.gameObject.SetActive(false);
        textGreen.transform.parent.gameObject.SetActive(false);
        Dictionary<ElementColor, int> dic = LevelController.Current.levelLog.colorElementCountForJuicer;
        // With no counts, all three counters stay hidden and the show is not tracked.
        if (dic == null || dic.Count == 0)
        {
            return;
        }
        
        if (dic.ContainsKey(ElementColor.Red))
        {
            textRed.transform.parent.gameObject.SetActive(true);
            textRed.text = "X" + dic[ElementColor.Red];
        }
        if (dic.ContainsKey(ElementColor.Yellow))
        {
            textYellow.transform.parent.gameObject.SetActive(true);
            textYellow.text = "X" + dic[ElementColor.Yellow];
        }
        if (dic.ContainsKey(ElementColor.Green))
        {
            textGreen.transform.parent.gameObject.SetActive(true);
            textGreen.text = "X" + dic[ElementColor.Green];
        }

        TrackJuicerQuitLevel("0");
    }

    public override void KeepPlaying()
    {
        base.KeepPlaying();
        // Keep playing and close are tracked only when the panel is not in the middle of showing
        // or hiding.
        if(IsShowingOrHiding())
        {
            return;
        }
        TrackJuicerQuitLevel("1");
    }

    public override void OnClose()
    {
        base.OnClose();

        if(IsShowingOrHiding())
        {
            return;
        }
        
        TrackJuicerQuitLevel("2");
    }

    private void TrackJuicerQuitLevel(string action)
    {
        string elements = JuicerActivityController.GetTrackElementsString(LevelController.Current.levelLog.colorElementCountForJuicer);
        int activityId = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.JuicerEvent, false).GetConfig().Id;

        Tracker.Instance.TrackJuicerActivityGiveup(action, elements, activityId.ToString());
    }
}
