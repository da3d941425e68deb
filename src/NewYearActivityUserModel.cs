/*
 * Per-user state for the new-year sale, taken entirely from PromotionActivityUserModelBase.
 */
using QuabeRex;

public class NewYearActivityUserModel : PromotionActivityUserModelBase {
}
