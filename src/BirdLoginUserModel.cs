/*
 * Holds the gift's saved state: purchase flag, timing values, opened-day count and five per-day
 * claimed flags. SerializeToJson writes these fields into the cached _data dictionary, but only
 * for the current user. DeserializeFromJson reads them back with defaults, or calls Reset when no
 * data is given. Reset acts only when a current user is bound, so SetUserModel must come first.
 * HasRewardGot and SetAwardGet map day numbers 1 to 5 onto the claimed flags.
 */
using QuabeRex.Utils;

public class BirdLoginUserModel : IDataModel
{
    public bool purchaseGift = false;

    public long firstRecordTime = 0; //首次领取时间
    public long lastRefreshTime = 0; //最近一次刷新时间
    public long duration = 0; //活动持续时间
    public double timeLeft = 0; //剩余时间
    public int openDay = 0; //游戏开启的天数 
    public long openDayRefreshTime = 0; //最近一次刷新开启天数的时间

    public bool firstGet = false;
    public bool secondGet = false;
    public bool thirdGet = false;
    public bool fourthGet = false;
    public bool fifthGet = false;

    /// <summary>
    /// Set through SetUserModel; SerializeToJson reads it without a null check, so it must be set
    /// before saving.
    /// </summary>
    private UserModel _user;

    #region IDataModel

    public MTJSONObject _data { get; set; }

    /// <summary>
    /// Counts the claimed flags that are true, from 0 to 5.
    /// </summary>
    public int HasGotNum()
    {
        int num = 0;
        if (firstGet)
        {
            num += 1;
        }
        if (secondGet)
        {
            num += 1;
        }
        if (thirdGet)
        {
            num += 1;
        }
        if (fourthGet)
        {
            num += 1;
        }
        if (fifthGet)
        {
            num += 1;
        }
        return num;
    }

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (!_user.CurrUser)
        {
            // A user who is not current gets null, and nothing is written.
            return null;
        }

        if (_data == null)
        {
            _data = MTJSONObject.CreateDict();
        }
        // The cached object is reused, so keys that came with loaded JSON and are not written here
        // stay in the returned object.
        MTJSONObject json = _data;
        json.Add("purchaseGift", purchaseGift);
        json.Add("firstRecordTime", firstRecordTime);
        json.Add("lastRefreshTime", lastRefreshTime);
        json.Add("duration", duration);
        json.Add("timeLeft", timeLeft);
        json.Add("openDay", openDay);
        json.Add("openDayRefreshTime", openDayRefreshTime);
        json.Add("firstGet", firstGet);
        json.Add("secondGet", secondGet);
        json.Add("thirdGet", thirdGet);
        json.Add("fourthGet", fourthGet);
        json.Add("fifthGet", fifthGet);

        return json;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (jsonData != null)
        {
            // Loaded data is applied whenever it is present; otherwise everything resets
            // to defaults.
            _data = jsonData;
            // Any missing key falls back to the default shown.
            purchaseGift = jsonData.GetBool("purchaseGift", false);
            firstRecordTime = jsonData.GetLong("firstRecordTime", 0);
            lastRefreshTime = jsonData.GetLong("lastRefreshTime", 0);
            duration = jsonData.GetLong("duration", 0);
            timeLeft = jsonData.GetDouble("timeLeft", 0);
            openDay = jsonData.GetInt("openDay", 0);
            openDayRefreshTime = jsonData.GetLong("openDayRefreshTime", 0);
            firstGet = jsonData.GetBool("firstGet", false);
            secondGet = jsonData.GetBool("secondGet", false);
            thirdGet = jsonData.GetBool("thirdGet", false);
            fourthGet = jsonData.GetBool("fourthGet", false);
            fifthGet = jsonData.GetBool("fifthGet", false);
            
        }else
        {
            Reset();
        }
    }

    public void Reset()
    {
        // Does nothing when no user is bound or the bound user is not current.
        if (_user != null && _user.CurrUser == true)
        {
            _data = MTJSONObject.CreateDict();
            purchaseGift = false;
            firstRecordTime = 0;
            lastRefreshTime = 0;
            duration = 0;
            timeLeft = 0;
            openDay = 0;
            openDayRefreshTime = 0;
            firstGet = false;
            secondGet = false;
            thirdGet = false;
            fourthGet = false;
            fifthGet = false;
        }
    }

    public string GetMainKey()
    {
        return "BirdLoginData";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    /// <summary>
    /// Changing UID leaves all fields untouched.
    /// </summary>
    public void ChangeUID()
    {
    }

    #endregion IDataModel

    public bool HasRewardGot(int day)
    {
        switch (day)
        {
            case 1:
                return firstGet;
            case 2:
                return secondGet;
            case 3:
                return thirdGet;
            case 4:
                return fourthGet;
            case 5:
                return fifthGet;
            default:
                // Days outside 1 to 5 count as already claimed, so day 0 or day 6 never looks
                // claimable.
                return true;
        }
    }

    public void SetAwardGet(int day)
    {
        // Days outside 1 to 5 change nothing.
        switch (day)
        {
            case 1:
                firstGet = true;
                break;
            case 2:
                secondGet = true;
                break;
            case 3:
                thirdGet = true;
                break;
            case 4:
                fourthGet = true;
                break;
            case 5:
                fifthGet = true;
                break;
        }
    }
}
