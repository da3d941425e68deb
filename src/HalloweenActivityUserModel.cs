/// <summary>
/// Persistent per-player state for the Halloween activity: current period, win counts, energy,
/// claimed period awards, cutscene flags and per-level play counts. Setting energyLeft to a new
/// value raises the "HalloweenActivity.energyCount" binding, which energy displays listen to.
/// SerializeToJson writes these fields unless the activity is closed and its close cutscene has
/// been triggered; in that case only base data is written and the base is asked to clear.
/// DeserializeFromJson reads them back, or on null data calls Reset, which zeroes progress and
/// refills energy to MAX_ENERGY_COUNT. Period arrays hold four entries, and cutscene lookups beyond
/// them count as finished.
/// </summary>
public class HalloweenActivityUserModel : ActivityUserModel {
    private QuabeRex.Utils.MTJSONObject _levelPlayCount = QuabeRex.Utils.MTJSONObject.CreateDict();


    public int period;
    public int winCount;
    public int lastWinCount;
    public int totalWinCount;
    private int _energyLeft;
    private bool[] _isGotPeriodAwards;
    public long energyRecoverStartTime;
    public int lastLevelShowVideoTutorial = -1;


    public bool isHalloweenSceneOpenCutsceneTriggered = false;
    public bool isHalloweenSceneOpenCutsceneFinished = false;
    private bool[] _periodCompleteCutsceneFinishedLog = new bool[4];

    public long lastAutoShowMainUITime;

    public bool hasGotHalloweenMapDeco = false;

    public bool isAutoLeaveAfterCompleteTriggered;


    #region Property

    public int energyLeft {
        get {
            return _energyLeft;
        }
        set {
            if (_energyLeft != value) {
                _energyLeft = value;
                QuabeRex.ModelBinder.OnPropChanged("HalloweenActivity.energyCount", _energyLeft, 0f);
            }
        }
    }

    #endregion

    #region Method

    public bool GetIsGotPeriodAwards(int period) {
        return this._isGotPeriodAwards[period];
    }

    public void SetGotPeriodAwards(int period) {
        this.SetIsGotPeriodAwards(period, true);
    }

    private void SetIsGotPeriodAwards(int period, bool value) {
        if (this._isGotPeriodAwards == null)
            this._isGotPeriodAwards = new bool[4];
        this._isGotPeriodAwards[period] = value;
    }

    public int GetLevelPlayCount(int level) {
        if (_levelPlayCount != null) {
            return _levelPlayCount.GetInt(level.ToString());
        }
        else {
            return 0;
        }
    }

    public void AddLevelPlayCount(int level, int addCount) {
        if (this._levelPlayCount == null)
            this._levelPlayCount = QuabeRex.Utils.MTJSONObject.CreateDict();
        int lpc = this._levelPlayCount.GetInt(level.ToString());
        lpc += addCount;
        this._levelPlayCount.Add(level.ToString(), lpc);
    }

    public bool GetIsPeriodCompleteCutsceneFinished(int period) {
        if (period < this._periodCompleteCutsceneFinishedLog.Length) {
            return this._periodCompleteCutsceneFinishedLog[period];
        }
        return true;
    }

    public void SetPeriodCompleteCutsceneFinished(int period) {
        if (period < this._periodCompleteCutsceneFinishedLog.Length) {
            this._periodCompleteCutsceneFinishedLog[period] = true;
        }
    }




    public override void Reset() {
        base.Reset();
        period = 0;
        winCount = 0;
        lastWinCount = 0;
        totalWinCount = 0;
        energyLeft = HalloweenActivityController.MAX_ENERGY_COUNT;
        energyRecoverStartTime = 0;
        lastLevelShowVideoTutorial = -1;

        isHalloweenSceneOpenCutsceneTriggered = false;
        isHalloweenSceneOpenCutsceneFinished = false;
        _periodCompleteCutsceneFinishedLog = new bool[4];

        lastAutoShowMainUITime = 0;

        _isGotPeriodAwards = new bool[4];
        _levelPlayCount = QuabeRex.Utils.MTJSONObject.CreateDict();

        hasGotHalloweenMapDeco = false;

        this.isAutoLeaveAfterCompleteTriggered = false;
    }



    public override QuabeRex.Utils.MTJSONObject SerializeToJson(bool clear = false) {
        QuabeRex.Utils.MTJSONObject result = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (isClosed == false || isCloseCutsceneTriggered == false) {
            result.Add("period", period);
            result.Add("winCount", winCount);
            result.Add("lastWinCount", lastWinCount);
            result.Add("totalWinCount", totalWinCount);
            result.Add("energyLeft", energyLeft);
            result.Add("energyRecoverStartTime", energyRecoverStartTime);
            result.Add("lastLevelShowVideoTutorial", lastLevelShowVideoTutorial);
            result.Add("isHalloweenSceneOpenCutsceneTriggered", isHalloweenSceneOpenCutsceneTriggered);
            result.Add("isHalloweenSceneOpenCutsceneFinished", isHalloweenSceneOpenCutsceneFinished);
            for (int i = 0; i < 4; i++) {
                result.Add("isP" + i + "CompleteCutsceneFinished", _periodCompleteCutsceneFinishedLog[i]);
            }
            result.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            if (this._isGotPeriodAwards != null) {
                for (int i = 0; i < 4; i++)
                    result.Add("isGotPeriodAwards" + i, this._isGotPeriodAwards[i]);
            }
            result.Add("levelPlayCount", this._levelPlayCount);
            result.Add("hasGotHalloweenMapDeco", hasGotHalloweenMapDeco);
            result.Add("isAutoLeaveAfterCompleteTriggered", isAutoLeaveAfterCompleteTriggered);
        }
        return result;
    }

    public override void DeserializeFromJson(QuabeRex.Utils.MTJSONObject data) {
        base.DeserializeFromJson(data);
        if (data != null) {
            period = data.GetInt("period");
            winCount = data.GetInt("winCount");
            lastWinCount = data.GetInt("lastWinCount");
            totalWinCount = data.GetInt("totalWinCount");
            energyLeft = data.GetInt("energyLeft");
            energyRecoverStartTime = data.GetLong("energyRecoverStartTime");
            lastLevelShowVideoTutorial = data.GetInt("lastLevelShowVideoTutorial");
            isHalloweenSceneOpenCutsceneTriggered = data.GetBool("isHalloweenSceneOpenCutsceneTriggered");
            isHalloweenSceneOpenCutsceneFinished = data.GetBool("isHalloweenSceneOpenCutsceneFinished");
            for (int i = 0; i < 4; i++) {
                _periodCompleteCutsceneFinishedLog[i] = data.GetBool("isP" + i + "CompleteCutsceneFinished");
            }
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime");
            for (int i = 0; i < 4; i++) {
                this.SetIsGotPeriodAwards(i, data.GetBool("isGotPeriodAwards" + i));
            }
            this._levelPlayCount = data.Get("levelPlayCount");
            hasGotHalloweenMapDeco = data.GetBool("hasGotHalloweenMapDeco");
            isAutoLeaveAfterCompleteTriggered = data.GetBool("isAutoLeaveAfterCompleteTriggered");
        }
        else {
            Reset();
        }
    }
    #endregion
}
