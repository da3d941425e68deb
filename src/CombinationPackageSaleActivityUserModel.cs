using QuabeRex.Utils;
using SysConstant;

/// <summary>
/// Uses the base promotion state unchanged.
/// </summary>
public class CombinationPackageSaleActivityUserModel : PromotionActivityUserModelBase
{}
