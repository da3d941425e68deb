/// <summary>
/// Valentine sale user model; it adds no members to its promotion base class.
/// </summary>
public class ValentineSaleActivityUserModel : PromotionActivityUserModelBase
{
    
}
