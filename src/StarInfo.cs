using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The player's stars: those owned (Star), those ever spent on tasks (StarSpent), and the gift
/// track of the map: stars spent count towards the gift of GiftIndex (ReduceCount) until GetGift
/// takes the gift's price off and moves on to the next gift.
/// </summary>
public class StarInfo
{
    private readonly UserModel _user;
    private int _star;

    public int StarSpent;
    public int ReduceCount;
    public int GiftIndex;

    public StarInfo(UserModel user)
    {
        _user = user;
    }

    public int Star
    {
        get { return _star; }
        private set
        {
            _star = value;
            if (_user.CurrUser)
            {
                ModelBinder.OnPropChanged(ModelPropKey.UserStar.ToString());
            }
        }
    }

    public void AddStar(int num, TrackGotSource source)
    {
        if (num > 0)
        {
            Star += num;
        }
    }

    /// <summary>
    /// Spends stars; false, and nothing spent, when the player has fewer than num.
    /// </summary>
    public bool ReduceStar(int num, UseStarSourceType source)
    {
        if (num < 0 || num > _star)
        {
            return false;
        }
        Star -= num;
        StarSpent += num;
        ReduceCount += num;
        return true;
    }

    /// <summary>
    /// The gift of GiftIndex is opened: its price in spent stars is used up and the next gift's
    /// track begins.
    /// </summary>
    public void GetGift(int needStar)
    {
        ReduceCount = System.Math.Max(0, ReduceCount - needStar);
        GiftIndex++;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("star", _star);
        json.Set("starSpent", StarSpent);
        json.Set("reduceCount", ReduceCount);
        json.Set("giftIndex", GiftIndex);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        _star = json.GetInt("star", _star);
        StarSpent = json.GetInt("starSpent", StarSpent);
        ReduceCount = json.GetInt("reduceCount", ReduceCount);
        GiftIndex = json.GetInt("giftIndex", GiftIndex);
    }
}
