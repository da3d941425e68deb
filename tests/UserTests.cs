using Xunit;

[Collection("Engine")]
public class UserTests
{
    [Fact]
    public void SpendingMoreCoinsThanOwnedSpendsNothing()
    {
        UserModel user = UserModel.Create(false, null, UserDataDeserializeType.Local);
        int cash = user.Cash;
        Assert.False(user.ReduceCash(cash + 1, UseCashSourceType.Cheat));
        Assert.Equal(cash, user.Cash);
    }
}
