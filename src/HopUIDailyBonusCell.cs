/*
 * Shows one day cell of the daily bonus strip. SetState stores the state and toggles six child
 * objects so that one box graphic and one title show. The highlight appears only for the current
 * day, and the check mark only once the box is opened.
 */
using UnityEngine;

public class HopUIDailyBonusCell : MonoBehaviour
{
    public GameObject bgSelected;
    public GameObject boxOpened;
    public GameObject boxClosed;
    public GameObject checkMark;
    public GameObject titleNormal;
    public GameObject titleSelected;

    private State _state;

    public enum State
    {
        Closed,
        CurrentDaySelected,
        Opened,
    }

    /// <summary>
    /// Each case sets all six objects, so the result does not depend on the previous state. An
    /// undefined enum value changes only _state.
    /// </summary>
    public void SetState(State state)
    {
        _state = state;

        switch (_state)
        {
            case State.Closed:
                bgSelected.SetActive(false);
                boxOpened.SetActive(false);
                boxClosed.SetActive(true);
                checkMark.SetActive(false);
                titleNormal.SetActive(true);
                titleSelected.SetActive(false);
                break;
            case State.CurrentDaySelected:
                bgSelected.SetActive(true);
                boxOpened.SetActive(false);
                boxClosed.SetActive(true);
                checkMark.SetActive(false);
                titleNormal.SetActive(false);
                titleSelected.SetActive(true);
                break;
            case State.Opened:
                bgSelected.SetActive(false);
                boxOpened.SetActive(true);
                boxClosed.SetActive(false);
                checkMark.SetActive(true);
                titleNormal.SetActive(true);
                titleSelected.SetActive(false);
                break;
        }
    }
}
