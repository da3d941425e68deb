using System;

/// <summary>
/// The two copies of the player's data that UserSyncChooseBox offers: this device's and the game
/// server's (level, coins, stars), the server's data itself, and what to do after the choice (true
/// when the server's copy was taken).
/// </summary>
public class UserSyncChooseBoxData
{
    public int localLevel;
    public int localCash;
    public int localStars;
    public int serverLevel;
    public int serverCash;
    public int serverStars;
    public QuabeRex.Utils.MTJSONObject serverData;
    public Action<bool> onChooseFinish;
}
