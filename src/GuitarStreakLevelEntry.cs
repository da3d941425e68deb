/*
 * Level-screen entry for the guitar streak. When positioned, it caches the current streak (capped
 * at 3) and GetStreakCount(true), and builds its Spine animation names from them. Clicking opens
 * the streak popup with data "1".
 */
using UnityEngine;

public class GuitarStreakLevelEntry : LevelActivityEntry<GuitarStreakActivityController, GuitarStreakActivityUserModel>
{
    private int _streakCount;
    private int _streakCountLastLevel;

    public override void SetShowPosition(LevelActivityEntriesManager.ShowPosition position, LevelStart levelStartBox)
    {
        base.SetShowPosition(position, levelStartBox);

        if (controller != null)
        {
            _streakCount = controller.GetStreakCount(false);
            _streakCount = Mathf.Min(_streakCount, 3);
            _streakCountLastLevel = controller.GetStreakCount(true);
        }
    }

    public override string GetInAniName()
    {
        if (_showPosition == LevelActivityEntriesManager.ShowPosition.LevelWin)
        {
            // A count of 3 or more from GetStreakCount(true) means there is nothing to advance, so
            // the still pose plays, e.g. 4 then gives still_3.
            if (_streakCountLastLevel >= 3)
            {
                return GetStillAniName();
            }
            if (_streakCount < 1)
            {
                MTDebug.LogError("GuitarStreakLevelEntry: win count not correct:" + _streakCount);
                return "in_strike_0_1";
            }
            // e.g. a streak of 2 on the win screen gives in_strike_1_2.
            return string.Format("in_strike_{0}_{1}", (_streakCount - 1).ToString(), _streakCount.ToString());
        }
        return "in_still_" + _streakCount.ToString();
    }

    public override string GetStillAniName()
    {
        return "still_" + _streakCount.ToString();
    }

    protected override void OnClick()
    {
        base.OnClick();
        PopupPanelManager.Current.ShowGuitarStreakActivityMainUI("1");
    }
}
