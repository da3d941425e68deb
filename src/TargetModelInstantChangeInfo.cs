using UnityEngine;

/// <summary>
/// Sent with ModelPropKey.LevelTargetsInstantly the moment a target item is eliminated, with where it flies from.
/// </summary>
public class TargetModelInstantChangeInfo
{
    public TargetModel targetModel;
    public Vector3 flySource;

    public TargetModelInstantChangeInfo(TargetModel targetModel, Vector3 flySource)
    {
        this.targetModel = targetModel;
        this.flySource = flySource;
    }
}
