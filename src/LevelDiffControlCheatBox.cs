/*
 * Cheat popup for tuning difficulty control. On show it copies the current DiffController counters
 * and LevelDiffControlConfig limits into input fields, and OnSave parses every field back, clamps
 * the force type to 0..6 and closes. The force values are static, so they outlive the popup.
 * GetWinStopIndex and GetFailStopIndex derive an index from them, but only while GameManager
 * reports cheat mode; otherwise both return -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelDiffControlCheatBox : PopupPanel {
    public InputField winCountUI;
    public InputField failCountUI;
    public InputField pairMinMoveUI;
    public InputField pairMaxMoveUI;
    public InputField pairMaxDropUI;
    public InputField unPairMinMoveUI;
    public InputField unPairMaxMoveUI;
    public InputField unPairMaxDropUI;
    public InputField forceControlType;
    public InputField forceControlBeginRoundUI;
    public Toggle openInTestLevelToggle;
    /// <summary>
    /// Static, so the saved value remains after the popup is destroyed and refills the toggle the
    /// next time it is shown.
    /// </summary>
    public static bool openInTestLevel = false;

    public static int forceBeginRound = 0;
    public static int forceControlValue = 0; //0 nothing. 1-3 fail. 4-6 win

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();
        // Every field shows the live value on each show, so edits that were never saved are
        // discarded.
        openInTestLevelToggle.isOn = openInTestLevel;
        winCountUI.text = DiffController.continueWinCount.ToString();
        failCountUI.text = DiffController.poorExperienceFailCount.ToString();
        pairMinMoveUI.text = LevelDiffControlConfig.current.continueFailPairMinMove.ToString();
        pairMaxMoveUI.text = LevelDiffControlConfig.current.continueFailPairMaxMove.ToString();
        pairMaxDropUI.text = LevelDiffControlConfig.current.continueFailPairMaxDrop.ToString();
        unPairMinMoveUI.text = LevelDiffControlConfig.current.continueWinStopUnpairedMinMove.ToString();
        unPairMaxMoveUI.text = LevelDiffControlConfig.current.continueWinStopUnpairedMaxMove.ToString();
        unPairMaxDropUI.text = LevelDiffControlConfig.current.continueWinStopUnpairedMaxDrop.ToString();
        forceControlType.text = forceControlValue.ToString();
        forceControlBeginRoundUI.text = forceBeginRound.ToString();
    }

    public static int GetWinStopIndex() {
        if (GameManager.Instance.IsCheat) {
            // Values 4-6 map to indexes 0-2; lower values give negative results, for example 0
            // gives -4 and 2 gives -2.
            return forceControlValue - 4;
        }
        return -1;
    }

    public static int GetFailStopIndex() {
        if (GameManager.Instance.IsCheat) {
            // Values 1-3 map to indexes 0-2; 0 gives -1, and 4-6 give 3-5.
            return forceControlValue - 1;
        }
        return -1;
    }

    /// <summary>
    /// Stores the value as given, without the 0..6 clamp that OnSave applies.
    /// </summary>
    public void ForceControlChange(int value) {
        forceControlValue = value;
    }

    public override bool CanEscape() {
        if (!base.CanEscape())
            return false;
        OnClose();
        return true;
    }

    public void OnClose() {
        PopupPanelManager.Current.HideLevelDiffControlCheatBox(this);
    }

    public void OnSave() {
        openInTestLevel = openInTestLevelToggle.isOn;
        // int.Parse throws on empty or non-numeric text, so one bad field stops the save partway,
        // leaves the earlier fields written and keeps the popup open.
        DiffController.continueWinCount = int.Parse(winCountUI.text);
        DiffController.poorExperienceFailCount = int.Parse(failCountUI.text);
        LevelDiffControlConfig.current.continueFailPairMinMove = int.Parse(pairMinMoveUI.text);
        LevelDiffControlConfig.current.continueFailPairMaxMove = int.Parse(pairMaxMoveUI.text);
        LevelDiffControlConfig.current.continueFailPairMaxDrop = int.Parse(pairMaxDropUI.text);
        LevelDiffControlConfig.current.continueWinStopUnpairedMinMove = int.Parse(unPairMinMoveUI.text);
        LevelDiffControlConfig.current.continueWinStopUnpairedMaxMove = int.Parse(unPairMaxMoveUI.text);
        LevelDiffControlConfig.current.continueWinStopUnpairedMaxDrop = int.Parse(unPairMaxDropUI.text);
        // The force type is clamped after parsing, so typing 9 saves 6 and typing -2 saves 0.
        forceControlValue = Mathf.Clamp(int.Parse(forceControlType.text), 0, 6);
        forceBeginRound = int.Parse(forceControlBeginRoundUI.text);
        OnClose();
    }
}
