/// <summary>
/// User model for the tea sale, with no members beyond its base.
/// </summary>
public class CombinationTeaSaleActivityUserModel : PromotionActivityUserModelBase
{
}
