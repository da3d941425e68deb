using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The player's top bar: coins, energy, stars and the settings button. A screen shows it with its
/// own UserInfoParams (Show) and gives them back (Hide); the newest shown params decide which
/// parts are visible, and without any the scene's base params do (SetBase; null: hidden). An
/// activity may put its own energy or star view in place of the bar's.
/// </summary>
public class UserInfo : MonoBehaviour
{
    public GoldPropertyView goldPropertyView;
    [SerializeField]
    private EnergyPropertyBaseView _energyPropertyView;
    public CommonPropertyView<int> starPropertyView;
    public GameObject settingButton;

    private static UserInfo _current;
    private readonly List<UserInfoParams> _shown = new List<UserInfoParams>();
    private UserInfoParams _base;
    private EnergyPropertyBaseView _currEnergyPropertyView;
    private CommonPropertyView<int> _currStarPropertyView;

    public static UserInfo Current
    {
        get { return _current; }
    }

    /// <summary>The energy view in use: the activity's one, else the bar's.</summary>
    public EnergyPropertyBaseView energyPropertyView
    {
        get { return _currEnergyPropertyView != null ? _currEnergyPropertyView : _energyPropertyView; }
    }

    /// <summary>The star view in use: the activity's one, else the bar's.</summary>
    public CommonPropertyView<int> currShowingStarPropertyView
    {
        get { return _currStarPropertyView != null ? _currStarPropertyView : starPropertyView; }
    }

    void Awake()
    {
        _current = this;
    }

    void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public void SetCurrEnergyPropertyView(EnergyPropertyBaseView view)
    {
        _currEnergyPropertyView = view;
        UpdateView();
    }

    public void SetCurrStarPropertyView(CommonPropertyView<int> view)
    {
        _currStarPropertyView = view;
        UpdateView();
    }

    public void SetBase(UserInfoParams baseParams)
    {
        _base = baseParams;
        UpdateView();
    }

    public void Show(UserInfoParams shownParams)
    {
        _shown.Remove(shownParams);
        _shown.Add(shownParams);
        UpdateView();
    }

    public void Hide(UserInfoParams shownParams)
    {
        _shown.Remove(shownParams);
        UpdateView();
    }

    /// <summary>Forgets every screen's params and the base (before a scene change).</summary>
    public void Reset()
    {
        _shown.Clear();
        _base = null;
        _currEnergyPropertyView = null;
        _currStarPropertyView = null;
        UpdateView();
    }

    public Vector3 GetGoldViewPos()
    {
        return goldPropertyView.icon != null ? goldPropertyView.icon.position : goldPropertyView.transform.position;
    }

    public Vector3 GetStarViewPos()
    {
        return currShowingStarPropertyView.transform.position;
    }

    private void UpdateView()
    {
        UserInfoParams p = _shown.Count > 0 ? _shown[_shown.Count - 1] : _base;
        bool show = p != null && p.isShow;
        SetShown(goldPropertyView, show && p.showGold);
        SetShown(energyPropertyView, show && p.showEnergy);
        SetShown(currShowingStarPropertyView, show && p.showStar);
        if (settingButton != null)
        {
            settingButton.SetActive(show && p.showSetting);
        }
    }

    private static void SetShown(Component view, bool shown)
    {
        if (view != null)
        {
            view.gameObject.SetActive(shown);
        }
    }

    /// <summary>A time left for display: "2d 05h" from a day on, else as StringUtil.FormatTime ("01:02:05", "01:05").</summary>
    public static string FormatUnlimitedTime(int seconds)
    {
        if (seconds >= TimeUtil.SECONDS_PER_DAY)
        {
            return string.Format("{0}d {1:00}h", seconds / TimeUtil.SECONDS_PER_DAY, seconds % TimeUtil.SECONDS_PER_DAY / 3600);
        }
        return StringUtil.FormatTime(seconds);
    }
}
