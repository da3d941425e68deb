/// <summary>
/// A condition on the user's state; subclasses add their own test after this one's.
/// </summary>
public abstract class UserModelCondition
{
    /// <summary>
    /// There is nothing to satisfy without a user.
    /// </summary>
    public virtual bool IsSatisfy(UserModel user)
    {
        return user != null;
    }
}
