using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The top bar's star count (UserInfo.starPropertyView): the player's stars less the ones still
/// flying in (delay entries not yet over), redrawn whenever the stars change.
/// </summary>
public class StarPropertyView : CommonPropertyView<int>
{
    public Text text;

    public override void UpdateView()
    {
        GameManager manager = Singleton<GameManager>.Instance;
        if (manager == null || manager.User == null || text == null)
        {
            return;
        }
        int star = manager.User.StarInfo.Star;
        foreach (var info in DelayInfo)
        {
            if (!info.Check())
            {
                star -= info.Value;
            }
        }
        text.text = Mathf.Max(0, star).ToString();
    }

    public override string GetPropertyKey()
    {
        return ModelPropKey.UserStar.ToString();
    }

    public override CommonPropertyViewType GetPropertyViewType()
    {
        return CommonPropertyViewType.Star;
    }
}
