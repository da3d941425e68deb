/*
 * Prepares the Halloween map scene just before the map-entry animation: it toggles map points to
 * match the player's period and win count, puts the listed characters in skin 3, then broadcasts
 * the progress event with period and winCount. Awake stores the static Current instance, the
 * activity controller and the user model, and registers for the animation event. OnDestroy clears
 * the instance and unregisters the same handler.
 */
using System.Collections.Generic;
using QuabeRex;

public class HalloweenActivityMapController : UnityEngine.MonoBehaviour {
    public const string HALLOWEEN_PROGRESS_CHAGNE = "HALLOWEEN_PROGRESS_CHAGNE_EVENT";
    public const string SHOW_HALLOWEEN_SKIN = "SHOW_HALLOWEEN_SKIN_EVENT";

    public static HalloweenActivityMapController Current {
        get {
            return _instance;
        }
    }
    private static HalloweenActivityMapController _instance = null;

    public string[] _charactorsName = new string[2] { "C1", "C4" };

    private HalloweenActivityUserModel _activityModel;
    private HalloweenActivityController _activityController;

    void Awake() {
        _instance = this;
        // Awake requires the Halloween controller to exist, since GetUserModel is called on its
        // result directly; the cast uses as, so a model of another type leaves the field null.
        this._activityModel = Singleton<ActivityManager>.Instance
            .GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A, false)
            .GetUserModel() as HalloweenActivityUserModel;
        this._activityController = Singleton<ActivityManager>.Instance
            .GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A, false);

        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
    }

    void BeforeEnterLoadingAnim(bool changeScene)
    {
        this.UpdateTiffanyIdlePoint();
        this.SetCharactorSkin();
        EventManager.ExecuteEvent<int, int>(HALLOWEEN_PROGRESS_CHAGNE, this._activityModel.period, this._activityModel.winCount);
    }

    public void UpdateTiffanyIdlePoint() {
        int _celebratedLevel = this._activityController.GetTotalWinCount(false);
        List<string> activePointsConfig = HalloweenActivityConfig.Current.GetActivePoints(
            this._activityModel.period, this._activityModel.winCount);
        List<string> unActivePointsConfig = HalloweenActivityConfig.Current.GetUnActivePoints(
            this._activityModel.period, this._activityModel.winCount);
        // Inactive points are disabled before active ones are enabled, so a point listed in both
        // ends up enabled; names missing from MapPoints are logged and skipped.
        for (int i = 0; i < unActivePointsConfig.Count; i++) {
            string pointName = unActivePointsConfig[i];
            if (MapManager.Current.MapPoints.ContainsKey(pointName)) {
                MapManager.Current.MapPoints[pointName].Enable = false;
            } else {
                MTDebug.LogError(string.Format("unActivePointsConfig{0}在MapManager里不存在", pointName));
            }
        }

        // A null active list ends the update after the disabling pass, so this call enables
        // nothing.
        if (activePointsConfig == null)
            return;
        for (int i = 0; i < activePointsConfig.Count; i++) {
            string pointName = activePointsConfig[i];
            if (MapManager.Current.MapPoints.ContainsKey(pointName)) {
                MapManager.Current.MapPoints[pointName].Enable = true;
            } else {
                MTDebug.LogError(string.Format("activePointsConfig{0}在MapManager里不存在", pointName));
            }
        }
    }

    private void SetCharactorSkin() {
        // Each name in _charactorsName, C1 and C4 by default, is looked up; missing characters are
        // logged and skipped so the others still change skin.
        for(int i=0;i<this._charactorsName.Length;i++){
            MapCharactorObject mco = MapManager.Current.GetMapCharactorObject(this._charactorsName[i]);
            if(mco==null){
                MTDebug.LogError(string.Format("角色{0}在MapManager找不着", this._charactorsName[i]));
                continue;
            }
            //换3号皮肤
            mco.SetSkin(3);
        }
    }

    void OnDestroy()
    {
        _instance = null;
        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, this.BeforeEnterLoadingAnim);
    }
}
