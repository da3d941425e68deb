/// <summary>
/// Three members with implicit values zero through two in declaration order.
/// </summary>
public enum LevelRewardEnum
{
    PassLevelReward,
    BombReward,
    BombGenOrder,
}
