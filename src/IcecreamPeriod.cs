/// <summary>
/// Part of the ice-cream truck event: before the mid cutscene, at it, and after it. Kept as an int
/// in FoodTruckActivityUserModel.period.
/// </summary>
public enum IcecreamPeriod
{
    Before,
    Mid,
    End,
}
