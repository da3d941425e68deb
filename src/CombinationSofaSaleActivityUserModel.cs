/// <summary>
/// User model for the sofa sale, with no members beyond its base.
/// </summary>
public class CombinationSofaSaleActivityUserModel : PromotionActivityUserModelBase
{
}
