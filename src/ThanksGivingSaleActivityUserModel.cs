/// <summary>
/// 活动 ThanksGiving sale 玩家数据
/// </summary>
public class ThanksGivingSaleActivityUserModel : PromotionActivityUserModelBase {
}
