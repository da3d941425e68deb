using System;

/// <summary>
/// Base of the events written without a map entry or an opening cutscene (balloon, beach, baking,
/// toy car): once the event has started and the main map is up, the opening is marked done and the
/// event's opening box shows, once.
/// </summary>
public abstract class OpeningPopupActivityController : ActivityController
{
    /// <summary>Shows the event's opening box.</summary>
    protected abstract void ShowOpeningPopup();

    public override Type GetEntryType { get { return null; } }

    public override bool ContainsMapEntry()
    {
        return false;
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        if (GameManager.Instance.IsActiveMainMapScene() && GetPeriod() == ActivityPeriod.Started)
        {
            ActivityUserModel userModel = GetUserModel();
            if (!userModel.isOpenCutsceneTriggered || !userModel.isOpenCutsceneFinished)
            {
                userModel.isOpenCutsceneTriggered = true;
                userModel.isOpenCutsceneFinished = true;
                RefreshResidentElements();
                if (PopupPanelManager.Current != null)
                {
                    ShowOpeningPopup();
                    return true;
                }
            }
        }
        return false;
    }
}
