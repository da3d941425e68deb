namespace CinemaDirector
{
    /// <summary>
    /// The events a cutscene's SendEvent item sends; the member's name is the event key.
    /// </summary>
    public enum CutSceneSendEvent
    {
        None,
        CutSceneEvent_RefreshWishingTree,
        CutSceneEvent_ForShowDownTownSkin0,
        CutSceneEvent_ForEnableDownTownSkin0,
    }
}
