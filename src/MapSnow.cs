/*
 * A snow object kept active only while the Christmas event has played its first cutscene and isn't
 * over. This is checked in Awake and again on each state change.
 */
using UnityEngine;
using QuabeRex;
using Spine.Unity;

public class MapSnow : MonoBehaviour
{
    void Awake()
    {
        // Deactivating here doesn't stop the registration below, so the snow can come back on a
        // later state change.
        UpdateActive(ChristmasModel.State.None, ChristmasModel.State.None);
        EventManager.RegisterEvent<ChristmasModel.State, ChristmasModel.State>("CHRISTMAS_STATE_CHANGED", UpdateActive);
    }
    void OnDestroy()
    {
        EventManager.UnregisterEvent<ChristmasModel.State, ChristmasModel.State>("CHRISTMAS_STATE_CHANGED", UpdateActive);
    }
    void UpdateActive(ChristmasModel.State preState, ChristmasModel.State state)
    {
        bool show = GameManager.Instance.User.christmasModel.IsFirstCutScenePlayedAndNotOver();
        gameObject.SetActive(show);
    }
}
