/// <summary>
/// Summer sale player data, adding no members to its base.
/// </summary>
public class SummerSaleActivityUserModel : PromotionActivityUserModelBase {
}
