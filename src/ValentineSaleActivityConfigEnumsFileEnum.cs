/// <summary>
/// Config tables of the Valentine sale.
/// </summary>
public enum ValentineSaleActivityConfigEnumsFileEnum
{
    ValentineSaleStaticConf,
    ValentineBirdRewardsConf,
}
