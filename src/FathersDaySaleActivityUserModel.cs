/*
 * Father's Day sale user state; it adds nothing to the base model.
 */
using UnityEngine;
using QuabeRex.Utils;

public class FathersDaySaleActivityUserModel : PromotionActivityUserModelBase
{
}
