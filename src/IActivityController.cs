/*
 * Contract for an activity controller. It covers the activity's identity and resource readiness,
 * and its status on the map and in levels. It holds config and user-model data loaded from JSON,
 * the user model together with a server time. It has hooks for scene changes and level events, and
 * lifecycle calls: start, close, kill, pause and resume. It also covers UI parts such as the map
 * entry, level rewards and the level button decoration.
 */
using UnityEngine;
using QuabeRex.Utils;

public interface IActivityController {

    ActivityType GetActivityType();

    bool IsResReady { get; }
    bool HasMapEntry { get; }
    bool HasLvBtnDeco { get; }
    void Init();
    ActivityStatus GetActivityStatus();
    ActivityStatus GetActivityStatusInLevel();
    bool GetIsShowAwardsInLevel();
    bool GetIsCanShowMapEntry();
    bool GetIsCanShowLvBtnDeco();
    ActivityConfig GetConfig();
    ActivityUserModel GetUserModel();
    /// <summary>
    /// Typed form of GetUserModel, limited to ActivityUserModel subclasses.
    /// </summary>
    T GetUserModel<T>() where T : ActivityUserModel;
    void SetConfigData(MTJSONObject data);
    void SetUserModelData(MTJSONObject data, long serverTime);

    /// <summary>
    /// 准备进入MAP场景
    /// </summary>
    void OnReadyToEnterMapScene();
    /// <summary>
    /// 进入MAP场景
    /// </summary>
    void OnEnteredMapScene();
    /// <summary>
    /// 进入Level场景
    /// </summary>
    void OnEnteredLevelScene();
    bool Refresh(float delta);
    bool CheckMapSceneAutoShow(MapType mapType);
    void CheckNoBlockMapSceneAutoShow(MapType mapType);
    bool CheckFinalMapSceneAutoShow(MapType mapType);
    void OnLevelStart();
    void OnLevelWin();
    void OnLevelComplete();
    void OnLevelLeaveWithoutMove();
    bool ShowLevelReward();
    void Start();
    void Close(bool byServer);
    void Kill();
    void OnArchivingChanged();
    void Pause();
    void Resume();
    bool IsPaused();
    void CheckUnlockCharacters();
    bool IsEntryPlayingAnim();
    void UpdateLvBtnDecoStatus();
    int GetLevelId();
    void OnUserLogin();
    void OnPrepareQuitGame();
}
