/*
 * Supplies the activity type and icon path that its ActivityMapPlayBtnDeco base asks for through
 * overrides, and keeps the last awakened instance in a static property that OnDestroy clears.
 */
using QuabeRex;

/// <summary>
/// 限时装饰活动开始按钮装饰
/// </summary>
public class TimeLimitedDecorActivityBtnDeco : ActivityMapPlayBtnDeco {

    #region instance
    public static TimeLimitedDecorActivityBtnDeco Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }
    #endregion

    #region override
    protected override ActivityType GetActivityType() {
        return ActivityType.TimeLimitedDecor;
    }

    protected override string GetAssetPath() {
        return "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedLvDecoIcon.png";
    }
    #endregion

    void OnDestroy() {
        Instance = null;
    }
}
