using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// The player's achievements: the ids of those made are kept in the preferences. An achievement
/// of a count or an item has the id KIND_VALUE (visitor_10, dailyBonus_7, visitSkin_ID). No
/// platform (Game Center, Google Play) is signed in here, so nothing is reported to one and the
/// achievements screen only lists the made ids in the log.
/// </summary>
public class UnitySocial : Singleton<UnitySocial>
{
    public const string PREF_ACHIEVEMENTS = "UnitySocial.completedAchievements";

    private readonly HashSet<string> _completed = new HashSet<string>();

    /// <summary>Reads the achievements made so far.</summary>
    public void Init()
    {
        _completed.Clear();
        string saved = PlayerPrefs.GetString(PREF_ACHIEVEMENTS, string.Empty);
        foreach (string id in saved.Split(','))
        {
            if (id.Length > 0)
            {
                _completed.Add(id);
            }
        }
    }

    public bool HasCompletedAchievementId(string id)
    {
        return _completed.Contains(id);
    }

    public void AddCompletedAchievementId(string id)
    {
        if (string.IsNullOrEmpty(id) || !_completed.Add(id))
        {
            return;
        }
        PlayerPrefs.SetString(PREF_ACHIEVEMENTS, string.Join(",", new List<string>(_completed).ToArray()));
        PlayerPrefs.Save();
        Tracker.Instance.Track("achievement", id);
    }

    public void TryVisitorAchievement(int visitCount)
    {
        AddCompletedAchievementId("visitor_" + visitCount);
    }

    public void TryDailyBoundsIndexAchievement(int dayIndex)
    {
        AddCompletedAchievementId("dailyBonus_" + dayIndex);
    }

    public void TryGotVisitUnlockSkinAchievement(string skinId)
    {
        AddCompletedAchievementId("visitSkin_" + skinId);
    }

    public void ShowAchievementsUI()
    {
        MTDebug.Log("[UnitySocial] achievements: " + string.Join(", ", new List<string>(_completed).ToArray()));
    }
}
