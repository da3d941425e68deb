/*
 * Per-activity user model for the monkey box sale, adding nothing to its base class.
 */
using UnityEngine;
using QuabeRex.Utils;

public class MonkeyBoxSaleUserModel : PromotionActivityUserModelBase
{
}
