/// <summary>
/// A start prop as the level's start box shows it: its type, how many the player has, whether it
/// is locked or chosen, and the time left of its unlimited use (none while hideUnlimited).
/// </summary>
public class StartPropModel
{
    public StartPropType type;
    public int num;
    public bool locked;
    public bool isUsed;
    public bool hideUnlimited;

    public StartPropModel(StartPropType type, int num)
    {
        this.type = type;
        this.num = num;
    }

    /// <summary>Seconds of unlimited use left, read from the player's unlimited props each time.</summary>
    public float unlimitedRemainTime
    {
        get
        {
            if (hideUnlimited || type == StartPropType.None)
            {
                return 0;
            }
            UnlimitedStartPropModel unlimited = GameManager.Instance.User.GetDataModel<UnlimitedStartPropModel>();
            return unlimited != null ? unlimited.GetRemainTime(type) : 0;
        }
    }
}
