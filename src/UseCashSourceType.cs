/// <summary>
/// What coins were spent on (tracking).
/// </summary>
public enum UseCashSourceType
{
    AddFiveMoves,
    Cheat,
    EnergyBuy,
    HalloweenActivityEnergyBuy,
    BuildingSpeedUp,
    PropBuy,
    ChangeSkin,
    BuyStar,
    Dailybonus,
}
