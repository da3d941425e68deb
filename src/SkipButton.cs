using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The skip button shown with a cutscene's black bars; PopupPanelManager turns it off while a
/// popup comes up over the cutscene.
/// </summary>
public class SkipButton : MonoBehaviour
{
    public static SkipButton Current { get; private set; }

    [SerializeField]
    private Button _button;

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        if (Current == this)
        {
            Current = null;
        }
    }

    public void SetInteractable(bool interactable)
    {
        if (_button != null)
        {
            _button.interactable = interactable;
        }
    }
}
