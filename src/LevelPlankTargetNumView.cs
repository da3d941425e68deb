/*
 * Shows the remaining count for one plank target. It listens for a global update event and reacts
 * only when the event's target ID and index both match those given to InitTarget. On a match it
 * replaces the text and runs a short scale-down-and-back pop on it, stopping any pop already in
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;

public class LevelPlankTargetNumView : MonoBehaviour
{
    public const string UPDATE_PLANK_NUM = "Update_Plank_Num_Display";
    public const string PREFAB_PATH = "Level/GridText/PlankTargetNumText";

    [SerializeField]
    private Text _plankNumText;

    private int _index;
    private string _targetID;

    public void InitTarget(int index,string targetID)
    {
        _index = index;
        _targetID = targetID;
    }

    void Awake()
    {
        // Subscribed for the component's whole lifetime and removed in OnDestroy, so every
        // instance receives every update.
        EventManager.RegisterEvent<int, string, string>(UPDATE_PLANK_NUM, UpdatePlankNum);
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<int, string, string>(UPDATE_PLANK_NUM, UpdatePlankNum);
    }

    private void UpdatePlankNum(int index, string targetID,string num)
    {
        var info = targetID + "_" + index;
        if (_targetID != targetID) return;
        if (index != _index) return;

        _plankNumText.text = num;

        // Stopping current actions first keeps quick repeat updates from stacking scale actions.
        _plankNumText.gameObject.StopAllActions();
        _plankNumText.gameObject.RunActions(new MTScaleTo(0.1f, 0.6f, 0.6f, 1),
            new MTScaleTo(0.1f, 1f, 1f, 1));
    }
}
