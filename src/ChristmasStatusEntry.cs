/*
 * A map entry button shown while the Christmas state is FirstCutScenePlayed and hidden otherwise.
 * Each frame it writes the event's remaining time to a text field. Clicking it opens the Christmas
 * event box, with the entry click as the tracked source.
 */
using UnityEngine;
using DG.Tweening;

public class ChristmasStatusEntry : MapButtonEntry {

    public UnityEngine.UI.Text countDownText;

    protected override void Awake()
    {
        base.Awake();
        // Shows at once if the state is already FirstCutScenePlayed, since the event registered
        // below reports only later changes.
        if (QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.state == ChristmasModel.State.FirstCutScenePlayed)
        {
            Show();
        }

        QuabeRex.EventManager.RegisterEvent<ChristmasModel.State, ChristmasModel.State>("CHRISTMAS_STATE_CHANGED", ChristmasStateChanged);
    }

    protected override void Update()
    {
        base.Update();
        // Negative remaining time is clamped to zero, so the display stops at 00:00:00.
        int timeLeft = QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.GetRemainTimeSecs();

        if (timeLeft < 0)
        {
            timeLeft = 0;
        }


        // Remaining seconds are split by successive division and remainder. For example, 3725 s
        // gives 0 days, then 1 h, then 2 m and 5 s.
        int day = timeLeft / QuabeRex.Utils.TimeUtil.SECONDS_PER_DAY;   //剩余天数
        timeLeft = timeLeft % QuabeRex.Utils.TimeUtil.SECONDS_PER_DAY;  //除去天数时间之外剩余总秒数

        int h = timeLeft / (60 * 60);   //除去天数之外，剩余的小时数
        timeLeft = timeLeft % (60 * 60);  //除去天数，小时数之外剩余总秒数

        int m = timeLeft / QuabeRex.Utils.TimeUtil.SECONDS_PER_MIN;     //分钟
        int s = timeLeft % QuabeRex.Utils.TimeUtil.SECONDS_PER_MIN;  //剩余秒数

        
        // With at least one day left the format omits seconds, e.g. "1d 2h 3m". Under a day it
        // shows zero-padded h:m:s, e.g. "01:02:05".
        if (day > 0)
        {
            countDownText.text = string.Format("{0}d {1}h {2}m", day, h, m);
        }else
        {
            string h_str = h > 9 ? h.ToString() : "0" + h.ToString();
            string m_str = m > 9 ? m.ToString() : "0" + m.ToString();
            string s_str = s > 9 ? s.ToString() : "0" + s.ToString();
            countDownText.text = string.Format("{0}:{1}:{2}",h_str, m_str, s_str);
        }
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<ChristmasModel.State, ChristmasModel.State>("CHRISTMAS_STATE_CHANGED", ChristmasStateChanged);
    }

    void ChristmasStateChanged(ChristmasModel.State preState, ChristmasModel.State state)
    {
        if (state == ChristmasModel.State.FirstCutScenePlayed)
        {
            Show();
        }else
        {
            Hide(false);
        }
    }

    public override void OnClick()
    {
        base.OnClick();

        PopupPanelManager.Current.ShowChristmasEventBox(TrackChristmasPanelShowSource.PlayerClickEntryShow); // 统计
    }
}
