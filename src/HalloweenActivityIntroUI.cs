/// <summary>
/// Popup for the Halloween how-to-play screen that exposes the live instance through a static
/// property set in Awake and cleared in OnDestroy. It tracks "0" when shown and "1" on close, and
/// ClosePanel does nothing while the panel is already hiding.
/// </summary>
public class HalloweenActivityIntroUI : PopupPanel {

    public static HalloweenActivityIntroUI instance {
        get; private set;
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        Tracker.Instance.TrackHalloweenHowToPlay("0");
    }

    public void ClosePanel()
    {
        if (IsHiding() == false)
        {
            PopupPanelManager.Current.HideHalloweenActivityIntroUI(this);
            Tracker.Instance.TrackHalloweenHowToPlay("1");
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
