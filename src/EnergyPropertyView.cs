/*
 * Displays the player's hearts or, while unlimited energy lasts, an unlimited icon with its
 * countdown. UpdateView reads the user's energy status and subtracts every delay entry whose
 * Check() is still false. It redraws on either of two model bind keys and on delay-info changes
 * from the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public class EnergyPropertyView : EnergyPropertyBaseView
{
    public Transform unlimitedEnergyIcon;

    public Text heartNum;//错开的心数量按钮
    public Text heartCoolDown;//一颗心的倒计时

    private int _heartCountRemain = 0; //能量的数量（错开的部分心数量会自动加到这里）
    public int HeartCountRemain
    {
        get { return _heartCountRemain; }
    }

    private int _remainTimeValue = 0; //剩余时间的计算值（为了能够尽量精准的显示剩余时间）（错开的部分心倒计时会自动累加到这里）
    public int RemainTimeValue
    {
        get { return _remainTimeValue; }
    }

    private int _unlimitedEnergyRemainTime = 0; //能量剩余无限时间
    public int UnlimitEnergyRemainTime
    {
        get { return _unlimitedEnergyRemainTime; }
    }

    public override void OnClick()
    {
        // The energy box opens only while the plus button is shown.
        if (plusView.activeSelf)
        {
            PopupPanelManager.Current.ShowEnergyBox(new EnergyBoxInfo(), PopupPanelWayType.Normal);
        }
    }

    public override void PlayArrivedAni()
    {
        GameObject go = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_arrived", true, true);
        go.transform.position = icon.position;
        AssetUtility.PoolDestroy(go, 1, false);
    }

    public override void UpdateView()
    {
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        // With no user yet, the method returns and the labels keep their previous text.
        if (user == null)
        {
            return;
        }
        _unlimitedEnergyRemainTime = user.EnergyStatus.UnLimitEnergyRemainTime;
        _heartCountRemain = user.EnergyStatus.RealEnegy;
        // Example: RealEnegy 5 with one unchecked entry of num 2 and time 0 shows 3 hearts and
        // unchanged unlimited time; entries that pass Check() are ignored.
        foreach (var delayInfo in this.DelayInfo)
        {
            if (!delayInfo.Check())
            {
                _unlimitedEnergyRemainTime -= delayInfo.Value.time;
                _heartCountRemain -= delayInfo.Value.num;
            }
        }
        if (_unlimitedEnergyRemainTime > 0)
        {
            unlimitedEnergyIcon.gameObject.SetActive(true);
            icon.parent.gameObject.SetActive(false);
            if (heartCoolDown != null)
            {
                heartCoolDown.text = UserInfo.FormatUnlimitedTime(_unlimitedEnergyRemainTime);
            }
        }
        else
        {
            // The heart group is switched back on, and the unlimited icon off, only when the group
            // is currently inactive. Awake turns the group off first, so the first redraw without
            // unlimited time makes this switch.
            if (!icon.parent.gameObject.activeSelf)
            {
                unlimitedEnergyIcon.gameObject.SetActive(false);
                icon.parent.gameObject.SetActive(true);
            }
            if (heartNum != null)
            {
                heartNum.text = string.Format("{0}", _heartCountRemain);
            }
            if (heartCoolDown != null)
            {
                if (CommonConfig.energyMax == _heartCountRemain)
                {
                    heartCoolDown.text = LangConfig.Current.GetLangByKey("fullHeart.full.num");
                }
                else
                {
                    // _remainTimeValue changes only in this branch; while hearts are full it keeps
                    // its previous value.
                    _remainTimeValue = user.EnergyStatus.lastEnergyCount;
                    heartCoolDown.text = QuabeRex.Utils.StringUtil.FormatTime(_remainTimeValue);
                }                
            }
        }
    }

    /// <summary>
    /// Both bindings are registered before base.Awake, and the explicit UpdateView after it draws
    /// the initial state.
    /// </summary>
    protected override void Awake()
    {
        ModelBinder.BindProp(ModelPropKey.UserEnergy.ToString(), OnInfoChanged);
        ModelBinder.BindProp(ModelPropKey.UserUnlimitedEnergy.ToString(), OnUnlimitedChanged);
        icon.parent.gameObject.SetActive(false);
        base.Awake();
        UpdateView();
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserEnergy.ToString(), OnInfoChanged);
        ModelBinder.UnbindProp(ModelPropKey.UserUnlimitedEnergy.ToString(), OnUnlimitedChanged);
        base.OnDestroy();
    }

    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    public void OnUnlimitedChanged(object changeValue)
    {
        UpdateView();
    }
}
