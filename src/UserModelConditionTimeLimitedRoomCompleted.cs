/// <summary>
/// 限时房间通关
/// </summary>
public class UserModelConditionTimeLimitedRoomCompleted : UserModelCondition
{
    public bool completed;

    public override bool IsSatisfy(UserModel user)
    {
        if (!base.IsSatisfy(user)) return false;

        var dataModel = user.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        var curr = false;
        // True as soon as any house has all objects unlocked; an empty list leaves it false.
        for (int i = 0; i < dataModel.houseInfoList.Count; i++)
        {
            if (dataModel.houseInfoList[i].UnlockedAllObjs())
            {
                curr = true;
                break;
            }
        }
        // completed picks which state satisfies the condition.
        return completed == curr;
    }
}
