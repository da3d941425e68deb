/*
 * Reports a juicer tutorial step: enabling the object tracks action "0" and raises the step-change
 * event with _guideStep, and disabling it tracks action "1".
 */
using QuabeRex;
using UnityEngine;

public class JuicerActivityTutorialTrack : MonoBehaviour
{
    [SerializeField]
    private int _guideStep;
    
    private void OnEnable()
    {
        TrackJuicerEventTutorial("0", _guideStep.ToString());
        EventManager.ExecuteEvent<int>("JuicerActivity.OnJuiceNewGuideStepChange", _guideStep);
    }

    private void OnDisable()
    {
        TrackJuicerEventTutorial("1", _guideStep.ToString());
    }

    private void TrackJuicerEventTutorial(string action, string step)
    {
        Tracker.Instance.TrackJuiceGuide(action, step);
    }
}
