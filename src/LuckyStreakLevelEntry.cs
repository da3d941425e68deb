/*
 * Level-screen entry for the lucky streak activity that picks its Spine animation names from the
 * streak counts cached when the entry is positioned. SetShowPosition must run before the name
 * getters, because they read those cached counts. On a level win the intro animates from the
 * previous count to the current one.
 */
using UnityEngine;

public class LuckyStreakLevelEntry : LevelActivityEntry<LuckyStreakActivityController, LuckyStreakActivityUserModel>
{
    private int _streakCount;
	private int _streakCountLastLevel;

	public override void SetShowPosition(LevelActivityEntriesManager.ShowPosition position, LevelStart levelStartBox)
	{
        base.SetShowPosition(position, levelStartBox);
        if (controller != null)
        {
            _streakCount = controller.GetStreakCount(false);
            // Capped at 6, so names run from still_0 to still_6; for example, a streak of 9 is
            // shown as 6.
            _streakCount = Mathf.Min(_streakCount, 6);
			_streakCountLastLevel = controller.GetStreakCount(true);
        }
    }

	public override string GetInAniName()
	{
		if (_showPosition == LevelActivityEntriesManager.ShowPosition.LevelWin)
		{
			// Once the last-level streak had already reached 6 there is no step left to animate,
			// so the still loop is used as the intro.
			if(_streakCountLastLevel >= 6)
			{
				return GetStillAniName();
			}

			// A win should leave a streak of at least 1; below that, the error is logged and the
			// 0-to-1 intro is used.
			if(_streakCount < 1)
			{
				MTDebug.LogError("LuckyStreakLevelEntry: win count not correct:" + _streakCount);
				return "in_strike_0_1";
			}

            // Example: a streak of 3 gives "in_strike_2_3".
            return string.Format("in_strike_{0}_{1}", (_streakCount-1).ToString(), _streakCount.ToString());
		}
		else
        {
			return "in_still_" + _streakCount.ToString();
		}
	}

	public override string GetStillAniName()
	{
		return "still_" + _streakCount.ToString();
	}

	protected override void OnClick()
	{
		base.OnClick();

        PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("1");
	}
}
