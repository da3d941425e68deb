/// <summary>
/// Names configuration files: PropPayConfig.Init passes PropPay.ToString() to GameConfig.GetConfig
/// as the file name.
/// </summary>
public enum ConfEnumsFileEnum
{
    CommonConf,
    ElimConf,
    BombWeight,
    BombGen,
    PropConf,
    StartPropConf,
    LvPropConf,
    Mechanism,
    TurnConf,
    PropPay,
    DiamondPay,
    DiscountConf,
    IAP,
    DailyBonus,
    LevelReward,
    GiftList,
    LevelSupply,
    AddMoves
}
