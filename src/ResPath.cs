/// <summary>
/// Asset paths and bundle names shared by the sale activities.
/// </summary>
public static class ResPath
{
    public const string Spring_Sale_Add_Point_Sound = SpringSaleActivityResource.ADD_POINTS_SOUND_PATH;

    public const string SummerSaleDir = "Assets/Art/AbResources/Activity/SummerSale/";
    public const string SummerSaleAssetName = "summersale.ab";
}
