/*
 * Reports the Easter Day activity as open only within its time window, with CloseTime exclusive.
 */
using QuabeRex;
using QuabeRex.Utils;

public class EasterDayActivityModel : ActivityModel
{
    public override ActivityType Type { get { return ActivityType.EasterDay; } }
    public override bool IsOpening
    {
        get
        {
            var curTime = TimeUtil.GetUTCTimestamp();
            if (OpenTime <= curTime && CloseTime > curTime)
            {
                var user = GameManager.Instance.User;
                // Users with CurrMaxLevel below Level are excluded; a set Task must also be
                // finished.
                if (user.CurrMaxLevel < this.Level) { return false; }
                if (!string.IsNullOrEmpty(Task) && user.GetTaskInfo(this.Task).Status != TaskStatus.Finish) { return false; }
                return true;
            }
            return false;
        }
    }
}
