/// <summary>
/// Sent with ModelPropKey.LevelTargets when a collected piece reaches its target on the top bar.
/// </summary>
public class TargetModelChangeInfo
{
    public TargetModel targetModel;
    public int changeValue;
    public bool showAnim;

    public TargetModelChangeInfo(TargetModel targetModel, int changeValue, bool showAnim)
    {
        this.targetModel = targetModel;
        this.changeValue = changeValue;
        this.showAnim = showAnim;
    }
}
