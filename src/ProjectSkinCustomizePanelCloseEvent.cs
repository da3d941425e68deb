/*
 * Event that hides the current skin customize panel when one exists.
 */
using UnityEngine;

public class ProjectSkinCustomizePanelCloseEvent : ProjectBaseEvent
{
    public override void Execute()
    {
        if (ContentUIBase<SkinCustomizePanel>.Current != null)
        {
            ContentUIBase<SkinCustomizePanel>.Current.Hide();
        }
    }
}
