/// <summary>
/// What opened the Valentine love gift panel.
/// </summary>
public enum ValentineLoveGiftPanelSource
{
    Icon,
    SalePanel,
    BirdCage,
}
