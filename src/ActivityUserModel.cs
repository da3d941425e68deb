/*
 * Base per-activity save state: pre-start and start times with their remaining durations, close
 * and complete flags, cutscene progress and a mail flag. DeserializeFromJson keeps the given
 * object as the backing dict. SerializeToJson writes the base fields into that same dict and
 * returns it, not a copy. Keys that other code put in the dict therefore stay unless clear is
 * passed or Reset runs.
 */
using QuabeRex.Utils;

public abstract class ActivityUserModel {
    private MTJSONObject _data;

    public long preStartTime; // 预开启时间，为0表示没有预开启的配置
    public double preStartTimeLeft; // 预开启剩余时间，关闭时归零

    public long startTime; // 开启时间，为0表示没有启动
    public double timeLeft; // 活动剩余时间
    public long lastRefreshTime; //开始刷新时间
    public long timeUpTime; //活动一下子过期时间
    public bool isClosed;
    public bool isCompleted; // 活动是否完成

    public bool isOpenCutsceneTriggered; // 活动开启动画是否已触发
    public bool isOpenCutsceneFinished; // 活动开启动画是否已完成

    public bool isCloseCutsceneTriggered; // 活动关闭动画是否已触发
    public bool isCloseCutsceneFinished; // 活动关闭动画是否已完成

    public bool hasSentMail; // 有无发过邮件

    public bool isServerCallClose; // 服务器用戶本地关闭

    // 用于显示的剩余时间
    public double timeLeftForDisplay {  
        // A started activity shows its remaining time. Otherwise a configured pre-start shows its
        // countdown. For example, startTime 0 with preStartTime set returns preStartTimeLeft, and
        // with neither set it returns 0.
        get {
            if (startTime > 0) {
                return timeLeft;
            } else if (preStartTime > 0) {
                return preStartTimeLeft;
            }
            return 0;
        }
    }

    public virtual void Reset() {
        // Swapping in a fresh dict also drops any extra keys kept from the last load.
        _data = MTJSONObject.CreateDict();
        preStartTime = 0;
        preStartTimeLeft = 0;
        startTime = 0;
        timeLeft = 0;
        lastRefreshTime = 0;
        timeUpTime = 0;
        isClosed = false;
        isCompleted = false;
        isOpenCutsceneTriggered = false;
        isOpenCutsceneFinished = false;
        isCloseCutsceneTriggered = false;
        isCloseCutsceneFinished = false;
        hasSentMail = false;
        isServerCallClose = false;
    }

    public virtual MTJSONObject SerializeToJson(bool clear = false) {
        if (_data == null) {
            _data = MTJSONObject.CreateDict();
        }
        // With clear set, the dict is emptied first, so only the fields written after this point
        // remain.
        if (clear) {
            _data.dict.Clear();
        }

        MTJSONObject jsonData = _data;

        jsonData.Add("preStartTime", preStartTime);
        jsonData.Add("preStartTimeLeft", preStartTimeLeft);
        jsonData.Add("startTime", startTime);
        jsonData.Add("timeLeft", timeLeft);
        jsonData.Add("lastRefreshTime", lastRefreshTime);
        jsonData.Add("timeUpTime", timeUpTime);
        jsonData.Add("isClosed", isClosed);
        jsonData.Add("isCompleted", isCompleted);
        jsonData.Add("isOpenCutsceneTriggered", isOpenCutsceneTriggered);
        jsonData.Add("isOpenCutsceneFinished", isOpenCutsceneFinished);
        jsonData.Add("isCloseCutsceneTriggered", isCloseCutsceneTriggered);
        jsonData.Add("isCloseCutsceneFinished", isCloseCutsceneFinished);
        jsonData.Add("hasSentMail", hasSentMail);
        jsonData.Add("isServerCallClose", isServerCallClose);

        return jsonData;
    }

    public virtual void DeserializeFromJson(MTJSONObject data) {
        // A null input resets every field to its default instead of keeping the old values.
        if (data != null) {
            _data = data;
            preStartTime = data.GetLong("preStartTime");
            preStartTimeLeft = data.GetDouble("preStartTimeLeft");
            startTime = data.GetLong("startTime");
            timeLeft = data.GetDouble("timeLeft");
            lastRefreshTime = data.GetLong("lastRefreshTime");
            timeUpTime = data.GetLong("timeUpTime");
            isClosed = data.GetBool("isClosed");
            isCompleted = data.GetBool("isCompleted");
            isOpenCutsceneTriggered = data.GetBool("isOpenCutsceneTriggered");
            isOpenCutsceneFinished = data.GetBool("isOpenCutsceneFinished");
            isCloseCutsceneTriggered = data.GetBool("isCloseCutsceneTriggered");
            isCloseCutsceneFinished = data.GetBool("isCloseCutsceneFinished");
            hasSentMail = data.GetBool("hasSentMail");
             isServerCallClose = data.GetBool("isServerCallClose");
        }
        else {
            Reset();
        }
    }
}
