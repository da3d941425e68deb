/*
 * User model for the package sale with nothing beyond the shared promotion model.
 */
using QuabeRex.Utils;

public class CombinationPackageSaleActivityUserModel : PromotionActivityUserModelBase
{}
