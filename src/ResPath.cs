/// <summary>
/// Paths of the sales' bundled assets that several classes share: the summer sale's folder and bundle,
/// and the spring sale's add-points sound.
/// </summary>
public static class ResPath
{
    public const string SummerSaleDir = "Assets/Art/AbResources/Activity/SummerSale/";
    public const string SummerSaleAssetName = "summersale.ab";
    public const string Spring_Sale_Add_Point_Sound = SpringSaleActivityResource.ADD_POINTS_SOUND_PATH;
}
