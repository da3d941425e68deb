/*
 * Counts levels passed per local day and reports the previous day's total. OnPassLevel increments
 * the running count, and each read or increment first runs CheckCrossDay, which moves the running
 * count into the reported one once a day boundary has passed since the stored check time. Only
 * local save and load are handled.
 */
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// 统计每日通过关卡数.
/// </summary>
public class DailyPassLevelCountUserModel : IDataModel
{
    private int _lastDailyPassLevelCount;
    private int _currDailyPassLevelCount;
    private long _currDailyPassLevelCheckTime;
    private long _lastCheckTime;

    private UserModel _user;

    public DailyPassLevelCountUserModel()
    {
    }

    public int DailyPassLevelCount
    {
        get
        {
            CheckCrossDay();
            // Returns the last finished day's count, not today's. Example: 3 passes one day gives
            // 3 on the next day; if that day has none, the day after still returns 3, since a zero
            // count does not overwrite it.
            return _lastDailyPassLevelCount;
        }
    }

    public void OnPassLevel()
    {
        CheckCrossDay();
        _currDailyPassLevelCount++;
    }

    private void CheckCrossDay()
    {
        long checkTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
        // Skips the day check when the timestamp equals the one from the previous check.
        if (_lastCheckTime == checkTime)
        {
            return;
        }
		_lastCheckTime = checkTime;

		// 如果过时
		if (TimeManager.IsCrossDayLocal(_currDailyPassLevelCheckTime, false))
		{
			if (_currDailyPassLevelCount > 0)
			{
                _lastDailyPassLevelCount = _currDailyPassLevelCount;
			}
			_currDailyPassLevelCount = 0;
            // The new day counts from this check time.
            _currDailyPassLevelCheckTime = checkTime;
		}
    }


    /// <summary>
    /// Debug setter: negative numbers are stored as 0, and non-numeric text shows an alert whose
    /// handlers all call GameManager.QuitGame.
    /// </summary>
    public void CheatSetDailyPassLevelCount(string countText)
    {
        int newCount = 0;
        if (int.TryParse(countText, out newCount))
        {
            _lastDailyPassLevelCount = Mathf.Max(newCount, 0);
        }
        else
        {
            var info = new AlertInfo();
            info.content = "illegal value, please input nums";
            info.escapeEvent = info.onCancel = info.onClose = info.onEnsure = GameManager.QuitGame;
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.Close);
        }
    }

    #region DataModel

    public string GetMainKey()
    {
        return "DailyPassLevelCount";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    /// <summary>
    /// Only LocalStore writes data; other types return null.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (type == UserDataSerializeType.LocalStore)
        {
            MTJSONObject data = MTJSONObject.CreateDict();
            data.Add("lastDailyPassLevelCount", _lastDailyPassLevelCount);
            data.Add("currDailyPassLevelCount", _currDailyPassLevelCount);
            data.Add("currDailyPassLevelCheckTime", _currDailyPassLevelCheckTime);
            return data;
        }
        return null;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (type == UserDataDeserializeType.Local && jsonData != null)
        {
            _lastDailyPassLevelCount = jsonData.GetInt("lastDailyPassLevelCount", 0);
            _currDailyPassLevelCount = jsonData.GetInt("currDailyPassLevelCount", 0);
            _currDailyPassLevelCheckTime = jsonData.GetLong("currDailyPassLevelCheckTime", 0);
            // Cleared so the next read or increment runs the day check again.
            _lastCheckTime = 0;
        }
    }

    public void Reset()
    {
        _lastDailyPassLevelCount = 0;
        _currDailyPassLevelCount = 0;
        _currDailyPassLevelCheckTime = 0;
    _lastCheckTime = 0;
    }

    public void ChangeUID()
    { }

    #endregion

    public override string ToString()
    {
        return string.Format("lastDailyPassLevelCount = {0}, currDailyPassLevelCount = {1}, currDailyPassLevelCheckTime = {2}, lastCheckTime = {3}",
            _lastDailyPassLevelCount, _currDailyPassLevelCount, _currDailyPassLevelCheckTime, _lastCheckTime);
    }
}
