/*
 * Cutscene action that shows the full-screen cutscene mask for the action's span and hides it at
 * End. Both steps do nothing when no mask instance exists.
 */
using UnityEngine;
using CinemaDirector;

[CutsceneItem("UI", "Full Screen Disable RayCast", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
public class DisableFullScreenRaycast : CinemaGlobalAction
{
    public override void Trigger()
    {
        if (FullScreenMaskForCutscene.Current != null)
        {
            FullScreenMaskForCutscene.Current.Show();
        }
    }

    public override void End()
    {
        if (FullScreenMaskForCutscene.Current != null)
        {
            FullScreenMaskForCutscene.Current.Hide();
        }
    }
}
