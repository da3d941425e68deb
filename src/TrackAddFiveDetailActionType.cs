/// <summary>What changed the moves left, as Tracker.TrackAddFiveDetail reports it with the moves before and after.</summary>
public enum TrackAddFiveDetailActionType
{
    UseOneStep,
    Buy,
    ElimAddStepElement,
}
