/// <summary>
/// Where the ice-cream truck rewards were shown: the level map before the mid cutscene, the truck after (tracking, as an int).
/// </summary>
public enum GetIceRewardsFromType
{
    LevelMap,
    FoodTruck,
}
