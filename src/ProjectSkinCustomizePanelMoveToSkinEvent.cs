/*
 * Event that moves the current skin customize panel to skinIndex, and does nothing when no panel
 * exists.
 */
using UnityEngine;

public class ProjectSkinCustomizePanelMoveToSkinEvent : ProjectBaseEvent
{
    public int skinIndex;
    public override void Execute()
    {
        if (ContentUIBase<SkinCustomizePanel>.Current != null)
        {
            ContentUIBase<SkinCustomizePanel>.Current.MoveToSkin(skinIndex);
        }
    }
}
