/*
 * Debug robot that plays levels by itself. One instance survives scene loads. Its panel has a
 * play/stop button, toggles for advancing to the next level, ignoring move limits and
 * auto-skipping, and a slider that scales game time while simulating. When simulation is on, each
 * level start launches a coroutine that waits out the intro, then keeps choosing a swap and
 * calling DoSwap; it prefers one the AI expects to eliminate something, switches to a random swap
 * after long repeats, and triggers the heaviest bomb when no swap exists. When moves run out it
 * reloads the same or the next level from the config's id list, or stops at its end.
 */
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

using UnityEngine;

public class LevelRobot : MonoBehaviour {
    private static LevelRobot _instance;

    public static LevelRobot Instance {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// Seconds waited after moves run out before a level is reloaded, used both by the play loop
    /// and by SimRestartLv.
    /// </summary>
    const float RestartWaitTime = 4.0f;

    [SerializeField]
    private float _minTimeScale;
    [SerializeField]
    private float _maxTimeScale = 2.0f;
    /// <summary>
    /// The slider starts at 0.5, so simulation begins midway between the two time scales; e.g. min
    /// 0.5 and max 2 give 1.25.
    /// </summary>
    private float _sliderValue = 0.5f;

    [SerializeField]
    private GameObject _rootObj;

    [SerializeField]
    private Button _playOrStopButton;

    [SerializeField]
    private Text _levelIdText;

    [SerializeField]
    private Text _stopOrPlayText;

    [SerializeField]
    private Toggle _autoNextLevel;

    [SerializeField]
    private Toggle _alwayWin;

    [SerializeField]
    private Toggle _autoSkip;

    [SerializeField]
    private Slider _sliderTimeScale;

    /// <summary>
    /// Position in GameConfig.Instance.levelIdList, not a level id. It is resynced from the current
    /// level before Play and before PlayNextLevel.
    /// </summary>
    private int _simLvIndex = 0;
    private bool _simNextLevel;
    private bool _isInvencible;

    private bool _isSimulating;
    private bool _isAutoSkip;

    private bool isVisible = false;

    public static bool IsSimulating() {
        return (Instance != null && Instance._isSimulating);
    }

    public bool simNextLevel
    {
        get {
            return _simNextLevel;
        }
    }

    /// <summary>
    /// With auto-advance on, moves to the next list entry; otherwise reloads the same level. Past
    /// the end of the list it only logs an error and loads nothing.
    /// </summary>
    void RestartSimLv()
    {
        List<int> list = GameConfig.Instance.levelIdList;

        if (_simNextLevel)
        {
            _simLvIndex++;
        }
        
        if (_simLvIndex < list.Count)
        {
            int lvId = list[_simLvIndex];
            GameManager.Instance.GotoLevelScene(lvId);
        }
        else
        {
            MTDebug.LogError("All level run over...");
        }        
    }

    /// <summary>
    /// Existing robot coroutines are stopped before the scene change, so the old play loop and any
    /// pending waits cannot act on the new level.
    /// </summary>
    public void PlayNextLevel() {
        RefreshCurrentSimLvIndex();

        if (HasNextLevel()) {
            StopRobotCoroutine();

            List<int> list = GameConfig.Instance.levelIdList;

            _simLvIndex++;

            if (_simLvIndex < list.Count) {
                int lvId = list[_simLvIndex];
                GameManager.Instance.GotoLevelScene(lvId);
            }
        } else {
            // do nothing..
        }
    }

    /// <summary>
    /// With auto-advance off this is always true, because the same level just repeats. With it on,
    /// index 4 in a list of 5 ids gives false.
    /// </summary>
    public bool HasNextLevel() {
        if (!_simNextLevel) {
            return true;
        } else {
            List<int> list = GameConfig.Instance.levelIdList;
            return _simLvIndex + 1 < list.Count;
        }
    }

    void RefreshLevelId()
    {
        if (LevelController.Current != null && LevelController.Current.level != null)
        {
            _levelIdText.text = LevelController.Current.level.id.ToString();
        }        
    }

    /// <summary>
    /// Linear search for the current level id. If the id is not in the list, _simLvIndex keeps its
    /// previous value.
    /// </summary>
    void RefreshCurrentSimLvIndex()
    {
        List<int> list = GameConfig.Instance.levelIdList;
        int lvId = GameManager.Instance.currLevel;

        for(int i = 0; i < list.Count; i++)
        {
            if(list[i] == lvId)
            {
                _simLvIndex = i;
                return;
            }
        }
    }

    void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);        

        EventManager.RegisterEvent("LevelController_LEVEL_DOSTART_EVENT", LevelDoStart);

        UpdateButtonText();

        // Toggles are seeded from the fields before the listeners below are attached, so these
        // assignments do not trigger the flip handlers.
        _autoNextLevel.isOn = _simNextLevel;
        _alwayWin.isOn = _isInvencible;
        _autoSkip.isOn = _isAutoSkip;

        _sliderTimeScale.value = _sliderValue;
        // Only stores the value here: simulation is off at Awake, so Time.timeScale is not touched
        // yet.
        SetTimeScale(0.5f);

        // Each handler flips its field instead of copying the new value. Field and toggle stay
        // matched only because they start equal and every change fires exactly once.
        _autoNextLevel.onValueChanged.AddListener((bool value) =>
        {
            _simNextLevel = !_simNextLevel;
        });

        _alwayWin.onValueChanged.AddListener((bool value) =>
        {
            _isInvencible = !_isInvencible;
        });

        _autoSkip.onValueChanged.AddListener((bool value) => {
            _isAutoSkip = !_isAutoSkip;
        });

        _playOrStopButton.onClick.AddListener(() =>
        {
            if(_isSimulating)
            {
                Stop();
            }
            else
            {
                SettingsBar.Current.OnTouchOverlay();
                Play();
            }
        });

        _sliderTimeScale.onValueChanged.AddListener(SetTimeScale);

        RefreshVisible();
    }

    /// <summary>
    /// Applies the scale only while simulating; otherwise it just remembers the value for Play. For
    /// example, min 0, max 2 and value 0.75 give a time scale of 1.5.
    /// </summary>
    void SetTimeScale(float value) {
        _sliderValue = value;

        if (_isSimulating)
        {
            Time.timeScale = _minTimeScale + (_maxTimeScale - _minTimeScale) * _sliderValue;
        }
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent("LevelController_LEVEL_DOSTART_EVENT", LevelDoStart);
    }

    /// <summary>
    /// Each new level reapplies panel visibility and, if simulation is on, starts a fresh play loop
    /// for that level.
    /// </summary>
    void LevelDoStart()
    {
        RefreshVisible();

        SimulatePlay();
    }

    void UpdateButtonText()
    {
        _stopOrPlayText.text = _isSimulating ? "STOP" : "PLAY";
    }

    public void SwitchVisibleState()
    {
        isVisible = !isVisible;

        RefreshVisible();
    }

    public void Hide(){
        _rootObj.SetActive(false);
    }

    void RefreshVisible()
    {
        _rootObj.SetActive(isVisible);

        if(isVisible)
        {
            RefreshLevelId();
        }
    }

    /// <summary>
    /// _isSimulating must be true before SimulatePlay and SetTimeScale, because both do nothing
    /// while it is false.
    /// </summary>
    void Play()
    {
        RefreshCurrentSimLvIndex();
        _isSimulating = true;
        SimulatePlay();        

        UpdateButtonText();

        SetTimeScale(_sliderValue);
    }

    /// <summary>
    /// Clearing the flag ends the play loop at its next check, and time returns to normal speed.
    /// Coroutines already waiting are not stopped here.
    /// </summary>
    public void Stop()
    {        
        _isSimulating = false;
        Time.timeScale = 1.0f;

        UpdateButtonText();
    }

    public void SimRestartLv() {
        StartCoroutine(SimRestartLvWaitSeconds());
    }

    public void SimSkipJammingTime() {
        StartCoroutine(SimSkipJammingTimeWaitSeconds());
    }

    IEnumerator SimRestartLvWaitSeconds()
    {
        yield return new WaitForSeconds(RestartWaitTime);
        RestartSimLv();
        yield break;
    }

    /// <summary>
    /// Waits one frame, then, only if auto-skip is on, waits a random 0–3 s, presses skip, and one
    /// frame later shows the reward UI with the current level's delay info.
    /// </summary>
    IEnumerator SimSkipJammingTimeWaitSeconds() {
        yield return null;

        if (_isAutoSkip) {
            float skipTime = Random.Range(0.0f, 3.0f);
            yield return new WaitForSeconds(skipTime);
            LevelSkipBar.Instance.OnClickSkip();
            yield return null;

            UILevelReward.Show(LevelController.Current.StartDelayInfo, LevelController.Current.GoldDelayInfo);
        }
    }

    /// <summary>
    /// Passing null resets the repeat counter, so a new level never inherits the previous level's
    /// run of identical swaps.
    /// </summary>
    void SimulatePlay() {
        if (_isSimulating)
        {
            UpdateLastSwapSameRound(null);

            StartCoroutine(SimulatePlayCoroutine(0.5f));
        }
    }

    public void StopRobotCoroutine() {
        StopAllCoroutines();
    }

    public void AutoReplayCurLevel() {
        StopRobotCoroutine();

        // Uses the stored index without resyncing it, so it reloads whatever level _simLvIndex
        // last pointed to.
        int lvId = GameConfig.Instance.levelIdList[_simLvIndex];
        GameManager.Instance.GotoLevelScene(lvId);
    }

    /// <summary>
    /// The loop runs once per frame while simulating and the level is incomplete. The time argument
    /// is the pause before each swap, 0.5 s when started from SimulatePlay.
    /// </summary>
    IEnumerator SimulatePlayCoroutine(float time = 0.0f)
    {
        // wait play animation finish
        yield return new WaitForSeconds(1.2f);

        while(_isSimulating && 
            LevelController.Current != null &&
            LevelController.Current.level != null && 
            !LevelController.Current.level.isComplete)
        {
            //if no round is running, and the level has no moves left
            if (!Engine.Instance.isRoundRunning && LevelController.Current.level.moves <= 0 && !_isInvencible)
            {
                // Moves can only be treated as exhausted once no round is running and invincible
                // mode is off. With no next level, the robot stops and reports level over to the
                // controller; in either case the loop then ends.
                if (HasNextLevel())
                {
                    yield return new WaitForSeconds(RestartWaitTime);

                    RestartSimLv();
                }
                else
                {
                    Stop();

                    LevelController.Current.CheatLevelOverRobot();
                }

                yield break;
            }

            //if level can be operated, do a move
            if (LevelController.Current.IsOperatable(false) ||
                (_isInvencible && LevelController.Current.IsOperableBasically()))
            {
                // The swap happens only when the controller accepts input, or, in invincible mode,
                // when the basic operability check passes even though moves may be spent.
                yield return new WaitForSeconds(time);

                DoSimSwap();
            }

            yield return null;
        }
    }

    // 记录最近的交换是否连续为同一对，以防止死循环的情况出现，连续超过20次则随机交换
    int _lastSwapSameRound;
    SwapablePair _lastSwapPair; 

    /// <summary>
    /// Callers set the controller's swap cells to the new pair before calling, so this compares the
    /// previous pair with the one about to be swapped. A non-null repeat increments the counter,
    /// and anything else resets it. After 22 consecutive swaps on the same cells the counter
    /// reaches 21, and the next pick in DoSimSwap is random.
    /// </summary>
    void UpdateLastSwapSameRound(SwapablePair pair)
    {
        if (_lastSwapPair != null &&
            pair != null &&
            _lastSwapPair.activeCell == LevelController.Current.swapActiveCell &&
            _lastSwapPair.passiveCell == LevelController.Current.swapPassiveCell) 
        {
            _lastSwapSameRound++;
        }
        else
        {
            _lastSwapSameRound = 0;
        }

        _lastSwapPair = pair;
    }

    void DoSimSwap() {
        if (LevelController.Current == null || LevelController.Current.level == null) {
            StopRobotCoroutine();
            return;
        }

        var level = LevelController.Current.level;

        List<SwapablePair> valids = Engine.Instance.GetAllSwapablePairs(
            level.currentGrid.activeRange);

        if (valids != null && valids.Count > 0)
        {
            // A random pick needs at least two candidates; with one, the normal choice is made.
            if (_lastSwapSameRound > 20 && valids.Count > 1)
            {
                valids.RandomShuffle();
                LevelController.Current.swapActiveCell = valids[0].activeCell;
                LevelController.Current.swapPassiveCell = valids[0].passiveCell;
                UpdateLastSwapSameRound(valids[0]);
                LevelController.Current.DoSwap();
            }
            else
            {
                bool found = false;
                // Only the first candidate's type is checked. When it comes before Bomb3Single in
                // SwapType order, the candidates are scanned in list order for the first one whose
                // active or passive match the AI estimates will eliminate something.
                if (valids[0].type < SwapType.Bomb3Single)
                {
                    for (int i = 0; i < valids.Count; i++)
                    {
                        SwapablePair vp = valids[i];

                        if (vp.activeMatchInfo != null)
                        {
                            var matchCells = vp.activeMatchInfo.matchCells;
                            if (QuabeRex.Singleton<AI>.Instance.EstimateEliminateResult(matchCells, level) != EliminateResult.None)
                            {
                                found = true;
                            }
                        }

                        if (vp.passiveMatchInfo != null)
                        {
                            var matchCells = vp.passiveMatchInfo.matchCells;
                            if (QuabeRex.Singleton<AI>.Instance.EstimateEliminateResult(matchCells, level) != EliminateResult.None)
                            {
                                found = true;
                            }
                        }

                        if (found)
                        {
                            LevelController.Current.swapActiveCell = vp.activeCell;
                            LevelController.Current.swapPassiveCell = vp.passiveCell;
                            UpdateLastSwapSameRound(vp);
                            LevelController.Current.DoSwap();
                            break;
                        }
                    }
                }

                // Fallback when no candidate qualified: a random candidate if the first type comes
                // before Bomb3Single, otherwise the first candidate. The chosen pair is also
                // stored as the controller's hint pair.
                if (!found)
                {
                    int index = 0;

                    if (valids[0].type < SwapType.Bomb3Single)
                    {
                        index = Random.Range(0, valids.Count);
                    }
                    LevelController.Current.swapHintPair = valids[index];

                    LevelController.Current.swapActiveCell = LevelController.Current.swapHintPair.activeCell;
                    LevelController.Current.swapPassiveCell = LevelController.Current.swapHintPair.passiveCell;
                    UpdateLastSwapSameRound(valids[index]);
                    LevelController.Current.DoSwap();
                }
            }
        }
        else {
            // With no swap available, the repeat counter is reset, the heaviest triggerable bomb
            // is fired if there is one, and the tutorial is marked done.
            UpdateLastSwapSameRound(null);

            //no valid pair
            List<CellModel> cells = GetTriggerBombs();
            if (cells.Count > 0) {
                Engine.Instance.TriggerBombByClick(cells[0]);
                QuabeRex.Singleton<TutorManager>.Instance.TutoDone();
            }
        }
    }

    /// <summary>
    /// Collects non-color bombs across the grid's full row and column range, skipping cells with an
    /// obstacle or a closed curtain. The result is sorted by descending weight so index 0 is the
    /// heaviest; e.g. weights 3, 7, 5 come out as 7, 5, 3.
    /// </summary>
    List<CellModel> GetTriggerBombs() {
        GridModel grid = LevelController.Current.currGridView.model;
        List<CellModel> list = new List<CellModel>();

        for (int r = grid.range.minRow; r <= grid.range.maxRow; r++) {
            for (int c = grid.range.minCol; c <= grid.range.maxCol; c++) {
                CellModel cell = grid.cells[r][c];
                if (cell != null && cell.HasElement() && cell.element.type == ElementType.Bomb
                    && !cell.element.isColorBomb && !cell.HasObstacle()) {
                    if (!cell.HasCurtain || cell.Curtain.isOpen) {
                        list.Add(cell);
                    }
                }
            }
        }

        list.Sort((CellModel p1, CellModel p2)=>{
            return p2.weight - p1.weight;
        });

        return list;
    }
}
