using QuabeRex;
using UnityEngine;

/// <summary>
/// The juicer's first-time guide on its main box: steps[i] is the step NewGuideStep (i + 1), an object carrying its
/// JuicerActivityTutorialTrack. A step goes to the next by the prefab's wiring (each step's button, and the make-juice
/// button for the steps that wait for it, set the steps' GameObjects active). This class keeps what no wiring can say:
/// no other code listens to the box's UI_VIEW_SHOW_FINISHED (its show, and JuicerActivityMainUI's
/// HandleOnJuiceMaken during the guide), which brings the first step while the tutorial has not been shown and
/// EmptyJuicer once the guide's juice is made, and the steps hidden as the box closes (they start hidden in the prefab).
/// </summary>
public class JuicerActivityGuide : MonoBehaviour
{
    public GameObject[] steps;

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

    private void Show(int index)
    {
        for (int i = 0; i < steps.Length; i++)
        {
            if (steps[i] != null && steps[i].activeSelf != (i == index))
            {
                steps[i].SetActive(i == index);
            }
        }
    }
}
