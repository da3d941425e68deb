/*
 * Per-user state for this promotion, taken entirely from PromotionActivityUserModelBase.
 */
using QuabeRex;

public class MothersDaySaleUserModel : PromotionActivityUserModelBase {
}
