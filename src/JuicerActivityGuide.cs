using QuabeRex;
using UnityEngine;

/// <summary>
/// The juicer's first-time guide on its main box: steps[i] is the step NewGuideStep (i + 1), an object carrying its
/// JuicerActivityTutorialTrack. The box's show (UI_VIEW_SHOW_FINISHED of the box) brings the first step while the
/// tutorial has not been shown, and the juices of the guide made (the box's FinishAllAnimations raises it again)
/// bring EmptyJuicer; a tap on a step shows the next one (Next); JuiceButton and JuiceButtonShowLevel wait for the
/// make-juice button: they hide once the juices are being made or the guide is over.
/// </summary>
public class JuicerActivityGuide : MonoBehaviour
{
    public GameObject[] steps;

    private int _current = -1;

    void Awake()
    {
        Show(-1);
    }

    void OnEnable()
    {
        EventManager.RegisterEvent<string>(GameConfig.UI_VIEW_SHOW_FINISHED, OnViewShown);
    }

    void OnDisable()
    {
        EventManager.UnregisterEvent<string>(GameConfig.UI_VIEW_SHOW_FINISHED, OnViewShown);
        Show(-1);
    }

    private void OnViewShown(string viewName)
    {
        PopupPanel view = GetComponentInParent<PopupPanel>();
        JuicerActivityController controller = ActivityManager.Instance.GetController<JuicerActivityController>(ActivityType.JuicerEvent, false);
        if (view == null || view.gameObject.name != viewName || controller == null)
        {
            return;
        }
        JuicerActivityUserModel model = controller.GetUserModel() as JuicerActivityUserModel;
        if (model.isTutoShown)
        {
            return;
        }
        if (controller.newGuideStep == JuicerActivityController.NewGuideStep.None)
        {
            Show((int)JuicerActivityController.NewGuideStep.OrdersList - 1);
        }
        else if (controller.newGuideStep == JuicerActivityController.NewGuideStep.JuiceButton)
        {
            Show((int)JuicerActivityController.NewGuideStep.EmptyJuicer - 1);
        }
    }

    /// <summary>A step's tap: the step after it.</summary>
    public void Next()
    {
        if (_current >= 0 && _current + 1 < steps.Length)
        {
            Show(_current + 1);
        }
    }

    void Update()
    {
        if (_current < 0)
        {
            return;
        }
        JuicerActivityController controller = ActivityManager.Instance.GetController<JuicerActivityController>(ActivityType.JuicerEvent, false);
        JuicerActivityController.NewGuideStep step = (JuicerActivityController.NewGuideStep)(_current + 1);
        if (controller == null
            || step == JuicerActivityController.NewGuideStep.JuiceButton && controller.juicerProcessingState != JuicerActivityController.JuicerProcessingState.None
            || step == JuicerActivityController.NewGuideStep.JuiceButtonShowLevel && controller.newGuideStep == JuicerActivityController.NewGuideStep.None)
        {
            Show(-1);
        }
    }

    private void Show(int index)
    {
        _current = index;
        for (int i = 0; i < steps.Length; i++)
        {
            if (steps[i] != null && steps[i].activeSelf != (i == index))
            {
                steps[i].SetActive(i == index);
            }
        }
    }
}
