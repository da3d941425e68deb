/*
 * Cutscene UI event that shows the Casino UI through the generic UIEvent show, hide and end
 * handling.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Casino", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class ClickableImageEvent : UIEvent<Casino>
    {

    }
}
