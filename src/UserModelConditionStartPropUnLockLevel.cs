/// <summary>
/// 开局道具解锁等级？大于、等于、小于
/// </summary>
public class UserModelConditionStartPropUnLockLevel : UserModelCondition
{
    /// <summary>
    /// 开局道具类型
    /// </summary>
    public StartPropType propType;
    /// <summary>
    /// Relation that CurrMaxLevel must have to the prop's unlock level minus one.
    /// </summary>
    public CompareType compareType;

    public override bool IsSatisfy(UserModel user)
    {
        if (!base.IsSatisfy(user)) return false;

        // Example: unlock level 10 gives 9; CurrMaxLevel 9 satisfies Equal, LessEqual and
        // GreaterEqual, while 12 satisfies NotEqual, Greater and GreaterEqual.
        int unLockLevel = PropConfig.Current.GetPropUnlockLevel(propType) - 1;
        // Each branch finds the actual relation, then accepts every compareType that relation
        // makes true.
        if(user.CurrMaxLevel < unLockLevel)
        {
            return compareType == CompareType.NotEqual 
                || compareType == CompareType.Less 
                || compareType == CompareType.LessEqual;
        }
        else if(user.CurrMaxLevel > unLockLevel)
        {
            return compareType == CompareType.NotEqual
                || compareType == CompareType.Greater 
                || compareType == CompareType.GreaterEqual;
        }
        else
        {
            return compareType == CompareType.Equal
                || compareType == CompareType.LessEqual
                || compareType == CompareType.GreaterEqual;
        }
    }
}
