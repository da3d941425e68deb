using QuabeRex.Utils;

/// <summary>
/// Holds every event's saved data under a single top-level key.
/// </summary>
public class ActivityUserDataModel : IDataModel {
    private UserModel _user;


    public MTJSONObject Data { get; set; } = MTJSONObject.CreateDict();

    public void SetUserModel(UserModel user) {
        this._user = user;
    }


    // 存储活动的数据
    public MTJSONObject SerializeToJson(UserDataSerializeType type) {
        // Both this device's save and the server's copy hold it: ActivityManager reads it back at the
        // next start. Each controller's model is stored under its config Id, and controllers that
        // are missing are skipped.
        if (type == UserDataSerializeType.SerializeToServer || type == UserDataSerializeType.Local) {
            foreach (var actStruct in QuabeRex.Singleton<ActivityManager>.Instance.AllActivityStructs) {
                if (actStruct == null || actStruct.actController == null) {
                    continue;
                }
                var jsonData =
                    actStruct.actController.GetUserModel().SerializeToJson();
                Data.Add(actStruct.actController.GetConfig().Id.ToString(), jsonData);
            }

            return Data;
        }

        return MTJSONObject.CreateDict();
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type) {
        if (type == UserDataDeserializeType.DeserializeFromServer || type == UserDataDeserializeType.Local) {
            Data = jsonData;
        }
    }

    public void Reset() {
        // Data is cleared only for the current user.
        if (this._user != null && this._user.CurrUser) {
            Data = MTJSONObject.CreateDict();
        }
    }

    public string GetMainKey() {
        return "activityData";
    }

    public DataModelPriority GetPriority() {
        return DataModelPriority.Low;
    }

    public void ChangeUID() {
    }

    /// <summary>
    /// Returns whatever is stored under that event id.
    /// </summary>
    public MTJSONObject GetActivityData(string activityId) {
        return Data.Get(activityId);
    }
}
