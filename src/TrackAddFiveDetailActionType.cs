/// <summary>How a level's moves changed, as the add-moves detail tracking reports it.</summary>
public enum TrackAddFiveDetailActionType
{
    Buy = 1,
    UseOneStep = 2,
    ElimAddStepElement = 3,
}
