using System;

/// <summary>
/// Which parts of the user's top bar (UserInfo) a screen shows: the bar itself, coins, energy,
/// settings and stars. A screen that shows the bar shows every part it does not turn off.
/// </summary>
[Serializable]
public class UserInfoParams
{
    public bool isShow;
    public bool showGold;
    public bool showEnergy;
    public bool showSetting;
    public bool showStar;

    public UserInfoParams(bool isShow, bool showGold = true, bool showEnergy = true, bool showSetting = true, bool showStar = true)
    {
        this.isShow = isShow;
        this.showGold = isShow && showGold;
        this.showEnergy = isShow && showEnergy;
        this.showSetting = isShow && showSetting;
        this.showStar = isShow && showStar;
    }
}
