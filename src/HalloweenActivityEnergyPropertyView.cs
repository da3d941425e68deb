/*
 * Shows the player's Halloween energy on a label, or a recovery countdown once no energy is left.
 * Awake subscribes to two model-binder properties, so any energy or recovery change re-runs
 * UpdateView, and OnDestroy removes the same two handlers. Clicking opens the energy purchase
 * popup only while the activity is running.
 */
using QuabeRex;
using UnityEngine;

public class HalloweenActivityEnergyPropertyView : EnergyPropertyBaseView {
    public UnityEngine.UI.Text label;

    protected override void Awake()
    {
        base.Awake();
        QuabeRex.ModelBinder.BindProp("HalloweenActivity.energyCount", OnEnergyCountChanged);
        QuabeRex.ModelBinder.BindProp("HalloweenActivity.energyRrecoverSec", OnEnergyRecoverSecChanged);

        this.UpdateView();
    }

    public override void UpdateView()
    {
        var userModel = Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
        if (userModel == null)
        {
            label.text = "0";
            return;
        }

        int energy = userModel.energyLeft;
        // Entries in the inherited DelayInfo whose Check() is false are subtracted, so energy
        // already committed but not yet settled is not shown as available; energyLeft 3 with one
        // pending entry of 1 displays 2.
        foreach (var info in DelayInfo)
        {
            if (info.Check() == false)
                energy -= info.Value.num;
        }

        if (energy > 0)
        {
            this.label.text = energy.ToString();
        }
        else
        {
            // Remaining seconds are the configured recovery time minus the time since recovery
            // started, clamped at zero; 600 configured with 250 elapsed shows 350.
            int secs = Mathf.Max(HalloweenActivityConfig.Current.energyRecoverSec - ((int)(userModel.lastRefreshTime - userModel.energyRecoverStartTime)), 0);
            label.text = UserInfo.FormatUnlimitedTime(secs);
        }
    }

    void OnEnergyCountChanged(object changeValue)
    {
        UpdateView();
    }

    void OnEnergyRecoverSecChanged(object changeValue)
    {
        UpdateView();
    }

    public override void OnClick()
    {
        ActivityPeriod period = Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.Halloween_Event_A);
        if (period == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowHalloweenActivityBuyEnergyUI();
        }
    }

    protected override void OnDestroy()
    {
        QuabeRex.ModelBinder.UnbindProp("HalloweenActivity.energyCount", OnEnergyCountChanged);
        QuabeRex.ModelBinder.UnbindProp("HalloweenActivity.energyRrecoverSec", OnEnergyRecoverSecChanged);
        base.OnDestroy();
    }



}
