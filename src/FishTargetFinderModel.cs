/// <summary>
/// Copies a finder configuration's remain-number priority flag and its forced obstacle and element
/// types into public fields when constructed.
/// </summary>
public class FishTargetFinderModel {
    public bool priorityBasedOnRemainNum;
    public ObstacleType forcedObstacle;
    public ElementType forcedElement;

    public FishTargetFinderModel(FishTargetFinderConfig conf){
        priorityBasedOnRemainNum = conf.priorityBasedOnRemainNum;
        forcedObstacle = conf.forcedObstacleType;
        forcedElement = conf.forcedElementType;
    }
}
