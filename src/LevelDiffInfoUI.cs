/*
 * Cheat-only debug panel that shows live difficulty data for the running level: obstacle layers
 * and targets remaining, win and fail streak counts, which win-stop and fail-stop behaviours are
 * enabled, and item generator info. One instance survives scene loads and is reached through the
 * static property. Visibility is a toggled flag that is reapplied at each level start event.
 * Update rewrites the texts every frame, but only while the panel is active, both level
 * controllers exist and the game manager reports cheat mode.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class LevelDiffInfoUI : MonoBehaviour {
    /// <summary>
    /// Set in Awake and never cleared, so it holds whichever instance woke last.
    /// </summary>
    private static LevelDiffInfoUI _instance;
    public static LevelDiffInfoUI instance {
        get {
            return _instance;
        }
    }

    [SerializeField]
    private GameObject _rootObj;
    private bool _isVisible = false;

    [SerializeField]
    private Text _textObsInfo;

    [SerializeField]
    private Text _textTarsInfo;

    [SerializeField]
    private Text _textWinFailCountInfo;

    [SerializeField]
    private Text _textActiveControlInfo;

    [SerializeField]
    private Text _textGeneratorsInfo;

    void Awake() {
        _instance = this;

        DontDestroyOnLoad(gameObject);

        // Reapplying the saved flag at each level start restores the panel after Hide has switched
        // it off.
        EventManager.RegisterEvent("LevelController_LEVEL_DOSTART_EVENT", LevelDoStart);

        // _isVisible starts false, so the panel begins hidden until SwitchVisibleState is called.
        _rootObj.SetActive(_isVisible);
    }

    void OnDestroy() {
        EventManager.UnregisterEvent("LevelController_LEVEL_DOSTART_EVENT", LevelDoStart);

    }

	void Update () {
        if (_rootObj == null) {
            return;
        }
        // Returning early while hidden avoids formatting five strings every frame for a panel
        // nobody sees.
        if (!_rootObj.activeInHierarchy) {
            return;
        }

        DiffController diffCtrler = LevelController.diffCtrler;
        LevelController ctrler = LevelController.Current;

        if (diffCtrler == null || ctrler == null) {
            return;
        }
        
        if (GameManager.Instance == null || !GameManager.Instance.IsCheat) { 
            return;
        }

        // Each of these lines reads remaining/initial=percentage, taken from the level log and the
        // level's target counts.
        _textObsInfo.text = string.Format("{0}/{1}={2}",
            LevelController.Current.levelLog.levelEndRemainObstacleLayers,
            LevelController.Current.levelLog.levelEndRemainObstacleInitLayers, 
            LevelController.Current.levelLog.PercentageRemainObstacleLayers);

        _textTarsInfo.text = string.Format("{0}/{1}={2}",
            LevelController.Current.level.GetRemainTargetsAll(),
            LevelController.Current.level.GetReqTargetsAll(),
            LevelController.Current.level.GetRemainPercentageTargetsAll());

        _textWinFailCountInfo.text = string.Format("{0}/{1}", 
            diffCtrler.continueWinCountEnterLevel,
            diffCtrler.poorExperienceFailCountEnterLevel);

        // win
        string diffHandlerInfoWin = string.Format("win{0}-{1}/fail{2}-{3}",
            diffCtrler.WinStopEnabledConfigIndex(),
            string.Format("{0},{1},{2}", 
                diffCtrler.enableWinStopBlockDropBomb,
                diffCtrler.enableWinStopFlatDrop,
                diffCtrler.enableWinStopDropUnpair
            ),
            diffCtrler.FailStopEnabledConfigIndex(),
            string.Format("{0},{1},{2}", 
                diffCtrler.enableFailStopDropTilt,
                diffCtrler.enableFailStopDropBomb,
                diffCtrler.enableFailStopDropPaired
            )
        );


        // Produces "win<index>-<three flags>/fail<index>-<three flags>", e.g.
        // "win2-True,False,True/fail0-False,False,False".
        _textActiveControlInfo.text = diffHandlerInfoWin;

        // Without a generator manager the generators text is left as it was, not cleared.
        if (ctrler.level != null && ctrler.level.ItemGeneratorManager != null) {            
            _textGeneratorsInfo.text = ctrler.level.ItemGeneratorManager.GetGeneratorsInfo();
        }
	}
    
    /// <summary>
    /// Leaves _isVisible unchanged, so the next level start shows the panel again if it was toggled
    /// on.
    /// </summary>
    public void Hide() {
        _rootObj.SetActive(false);
    }

    public void SwitchVisibleState()
    {
        _isVisible = !_isVisible;
        _rootObj.SetActive(_isVisible);
    }

    void LevelDoStart() {
        _rootObj.SetActive(_isVisible);
    }
}
