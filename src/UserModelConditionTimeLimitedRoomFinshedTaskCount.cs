/*
 * Checks how many objects the game user has unlocked in the time-limited house for the current
 * map. With completed set, at least count is required, and otherwise fewer than count. A missing
 * data model or house fails the condition.
 */
using UnityEngine;

/// <summary>
/// 限时房间完成宝箱数
/// </summary>
public class UserModelConditionTimeLimitedRoomFinshedTaskCount : UserModelCondition
{
    public bool completed;
    public int count;

    public override bool IsSatisfy(UserModel user)
    {
        if (!base.IsSatisfy(user)) return false;

        // Reads from the GameManager singleton's user, not the passed user.
        var gameUser = QuabeRex.Singleton<GameManager>.Instance.User;

        var dataModel = gameUser.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        if (dataModel == null) return false;

        var houseInfo = dataModel.GetHouseInfo(gameUser.CurrentMap.ToString());
        if (houseInfo == null) return false;

        var unlockedCount = houseInfo.unlockedObjIds.Count;
        // Example: count 5 and 5 unlocked satisfies completed true but not completed false.
        if (completed) return unlockedCount >= count;
        return unlockedCount < count;
    }
}
