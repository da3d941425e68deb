/// <summary>
/// 关卡内获得活动的控制器
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class LevelActivityControllerGeneric<T> : LevelActivityController where T : ActivityController {

    public T controller;

    public abstract ActivityType activityType {
        get;
    }

    public LevelActivityControllerGeneric() {
        // The abstract activityType is read before the subclass constructor body runs, so its
        // getter must not rely on subclass fields.
        controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<T>(activityType, false);
    }

    public override bool CanGetAward() {
        // Without a controller the activity neither awards nor shows UI; otherwise the current
        // level status decides.
        if (controller == null) {
            return false;
        }
        return controller.IsCanGetAwardsInLevel(QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus);
    }

    public override bool CanShowRewardUI() {
        if (controller == null) {
            return false;
        }
        return controller.IsNeedShowLevelAwardsUI(QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus);
    }
}
