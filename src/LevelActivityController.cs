/// <summary>
/// Level-side hook for one activity. Subclasses decide whether it awards in this level and whether
/// it shows a reward UI. They may also opt in to a quit-confirm box or a pre-star-award UI, which
/// are off by default. GetRewardUIObj instantiates the prefab at the subclass's path and returns
/// its ActivityLvRewardUI. It returns null when the UI is not wanted, the path is empty or the load
/// fails. The showing method marks statue as UIBeforeStarAward.
/// </summary>
public abstract class LevelActivityController {

    public enum Statue {
        Normal,

        QuitConfirm,    // 退出确认界面
        UIBeforeStarAward, // 星级评定前的关卡活动获奖UI
    }

    public Statue statue;

    public abstract bool CanGetAward();

    public virtual bool CanShowQuitConfirmBox(LevelQuitSource source) {
        return false;
    }

    public abstract bool CanShowRewardUI();

    public virtual void ShowQuitConfirm(LevelQuitSource source) {
    }

    public virtual bool CanShowLevelRewardUIBeforeStarAward() {
        return false;
    }

    public virtual void ShowLevelRewardUIBeforeStarAward() {
        this.statue = Statue.UIBeforeStarAward;
    }
    protected virtual string GetLevelRewardUIPath() {
        return string.Empty;
    }

    public ActivityLvRewardUI GetRewardUIObj() {
        if (!CanShowRewardUI()) {
            return null;
        }

        string path = GetLevelRewardUIPath();
        if (string.IsNullOrEmpty(path)) {
            return null;
        }

        UnityEngine.GameObject obj = AssetUtility.InstantiatePrefab(path, true, true, true);
        if (obj == null) {
            return null;
        }
        return obj.GetComponent<ActivityLvRewardUI>();
    }

    public virtual string GetLevelRewardChrarctorPath() {
        return string.Empty;
    }

    public virtual string GetLevelRewardStarPath() {
        return string.Empty;
    }
}
