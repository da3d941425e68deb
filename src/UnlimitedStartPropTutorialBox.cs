/// <summary>
/// Popup panel that, as its show effect starts, clears showAction and upAction on every non-null
/// UIElementEffect among its children, and on escape hides itself through PopupPanelManager once
/// the base check allows it.
/// </summary>
public class UnlimitedStartPropTutorialBox : PopupPanel
{
    protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		UIElementEffect[] cs = base.GetComponentsInChildren<UIElementEffect>();
        if (cs != null)
        {
            foreach (UIElementEffect eff in cs)
            {
                if (eff != null)
                {
                    eff.showAction = null;
                    eff.upAction = null;
                }
            }
        }
	}

    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;
        // When the base check refuses escape, the box stays open and nothing is hidden.
        OnClose();
        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideUnlimitedPropBox(this);
    }
}
