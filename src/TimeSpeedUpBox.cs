using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speeds up a building map task (data: the task id): it shows the build's time left and what
/// finishing now costs (nothing for a free build), and on speed-up takes the coins and finishes
/// the task; a video ad (AdsButtonBuildSpeedUp) takes time off the build.
/// </summary>
public class TimeSpeedUpBox : PopupPanel
{
    [SerializeField]
    private Text _timeLeft;
    [SerializeField]
    private Text _cost;
    [SerializeField]
    private AdsButtonBuildSpeedUp _adsButton;

    private string _taskId;
    private int _buildCost;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _taskId = _popupPanelAnimInfo.data as string;
        // the video ad that shortens this task's build
        _adsButton.taskInfo = GameManager.Instance.User.GetTaskInfo(_taskId);
        _adsButton.CheckVisibleAndSetActive();
        Refresh();
    }

    private void Update()
    {
        if (!IsHiding())
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        TaskItem item = TaskConfig.Current.GetItem(_taskId);
        TaskInfo info = GameManager.Instance.User.GetTaskInfo(_taskId);
        if (item == null || info == null)
        {
            return;
        }
        long left = info.SBuildTime + item.buildTime - TimeUtil.GetUTCTimestamp();
        _buildCost = item.buildFree ? 0 : CommonConfig.GetBuildTimeCost(left);
        _timeLeft.text = StringUtil.FormatTime((int)System.Math.Max(0, left));
        _cost.text = item.buildFree ? LangConfig.Current.GetLangByKey("timeSpeedUp.FREE") : _buildCost.ToString();
    }

    public void OnSpeedUp()
    {
        UserModel user = GameManager.Instance.User;
        if (_buildCost > user.Cash)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.SpeedUp, null, null));
            return;
        }
        user.ReduceCash(_buildCost, UseCashSourceType.BuildingSpeedUp, _taskId);
        user.GetTaskInfo(_taskId).SetStatus(TaskStatus.Finish, true);
        PopupPanelManager.Current.HideTimeSpeedUpBox(this, PopupPanelCloseType.OK);
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideTimeSpeedUpBox(this, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
