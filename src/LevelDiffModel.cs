/*
 * Holds three per-user difficulty values: a losing streak, a winning streak and a server switch
 * flag. It saves them as Local data under the root key "LevelDiffModel". The constructor
 * subscribes to the activity-start event, and when the config marks the started activity as
 * supporting it, the win streak is cleared. Serialization and deserialization both read
 * _userModel, so SetUserModel must be called first, and neither does anything unless the user is
 * current and the type is Local.
 */
using QuabeRex;
using QuabeRex.Utils;

public class LevelDiffModel : IDataModel
{
    /// <summary>
    ///体验不佳功能连败数量
    /// </summary>
    private int _poorExperienceFailCount = 0;

    public int poorExperienceFailCount
    {
        get
        {
            return _poorExperienceFailCount;
        }
        set
        {
            _poorExperienceFailCount = value;
        }
    }

    /// <summary>
    /// 连胜数量 活动结算关被使用后-清空
    /// </summary>
    private int _continueWinCount = 0;

    public int continueWinCount
    {
        get
        {
            return _continueWinCount;
        }
        set
        {
            _continueWinCount = value;
        }
    }

    /// <summary>
    /// 服务器硬开启控制功能 -true-开启 false-关闭
    /// </summary>
    private bool _hardControlServerOpen = true;

    public bool hardControlServerOpen
    {
        get { return _hardControlServerOpen; }
        set { _hardControlServerOpen = value; }
    }
    
    /// <summary>
    /// 序列化 根节点key
    /// </summary>
    public const string SERIALIZE_KEY_MAIN = "LevelDiffModel";

    public string GetMainKey()
    {
        return SERIALIZE_KEY_MAIN;
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID(){ }

    public void Reset()
    {
        poorExperienceFailCount = 0;
        continueWinCount = 0;
        hardControlServerOpen = true;
    }

    //高优先级-UserModel数据
    private UserModel _userModel;

    public void SetUserModel(UserModel user)
    {
        _userModel = user;
    }

    public LevelDiffModel()
    {
        //参与难度活动清空连赢次数 数据
        QuabeRex.EventManager.RegisterEvent< ActivityType>("ActivityManager.EVT_ACTIVITY_START", (obj)=>
        {
            if(LevelDiffControlConfig.current != null && LevelDiffControlConfig.current.ActivitySupportContinueWinStop(obj))
            {
                continueWinCount = 0;
            }
        });
    }


    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (!_userModel.CurrUser)
        {
            return null;
        }
        if(type != UserDataSerializeType.Local)
        {
            return null;
        }

        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("poorExperienceFailCount",poorExperienceFailCount);
        json.Add("continueWinCount", continueWinCount);
        json.Add("hardControlServerOpen", hardControlServerOpen);
        return json;
    }

    /// <summary>
    /// This does not Reset first: a null jsonData leaves every field as it was, and a missing key
    /// keeps that field's current value as the default.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (!_userModel.CurrUser)
        {
            return;
        }
        if(type != UserDataDeserializeType.Local)
        {
            return;
        }
        if(jsonData != null)
        {
            poorExperienceFailCount = jsonData.GetInt("poorExperienceFailCount", poorExperienceFailCount);
            continueWinCount = jsonData.GetInt("continueWinCount", continueWinCount);
            hardControlServerOpen = jsonData.GetBool("hardControlServerOpen", hardControlServerOpen);
        }
    }

    public override string ToString()
    {
        // One-line dump of the three values for logging.
        return string.Format("[LevelDiffModel][体验不佳连败数量:{0}][活动连胜数量:{1}][服务器总开关:{2}]", poorExperienceFailCount, continueWinCount, hardControlServerOpen);
    }
}
