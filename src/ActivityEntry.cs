/*
 * Base class for map buttons that each stand for one activity type, whose period is read from
 * ActivityManager. Clicking an activity that has not started yet opens a pre-open popup. Sorting
 * puts started activities before pre-started ones, then follows the manager's ordered controller
 * list. Each frame, the countdown label is refreshed from the subclass's user model.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;


public abstract class ActivityEntry : MapButtonEntry
{
    bool _isPlayingAnim = false;

    /// <summary>
    /// Starts at -1 so the first visible Update always writes the label; after that it holds the
    /// last value written, so the text is only reformatted when the time changes.
    /// </summary>
    double _lastTimeLeft = -1;

    public bool isPlayingAnim
    {
        get { return _isPlayingAnim; }

        set
        {
            if (_isPlayingAnim != value)
            {
                _isPlayingAnim = value;
            }
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        if (ActivityManager.Instance.GetPeriod(GetActivityType()) == ActivityPeriod.PreStarted)
        {
            ShowPreOpenPopup();
        }
    }
    protected virtual void ShowPreOpenPopup()
    {
        ActivityPreOpenPopupDefault.CreateAndShow(GetActivityType());
    }
    /// <summary>
    /// Ties are broken in stages: the base order first, then pre-started entries after all others,
    /// then the position of each entry's type in the manager's controller list.
    /// </summary>
    public override int CompareTo(MapButtonEntry comparePart)
    {
        int difValue = base.CompareTo(comparePart);
        if (difValue != 0)
        {
            return difValue;
        }
        if (!(comparePart is ActivityEntry))
        {
            return difValue;
        }
        if (this == comparePart)
        {
            return 0;
        }
        ActivityEntry compareActivityEntry = (ActivityEntry)comparePart;

        ActivityPeriod myPeriod = GetPeriod();
        ActivityPeriod otherPeriod = compareActivityEntry.GetPeriod();
        if (myPeriod == ActivityPeriod.PreStarted && otherPeriod != ActivityPeriod.PreStarted)
        {
            return 1;
        }
        else if (myPeriod != ActivityPeriod.PreStarted && otherPeriod == ActivityPeriod.PreStarted)
        {
            return -1;
        }

        //活动比较排序只是为了保持完全正确，所以即使获取列表失败了也可以继续使用刚才的比较结果

        if (ActivityManager.Instance != null)
        {
            System.Type selfType = GetType();
            // int.MaxValue marks a type that is not in the list; because found indices are
            // non-negative, the subtraction cannot overflow, and a missing type sorts after a
            // found one.
            int selfIndex = int.MaxValue;
            System.Type comparePartType = comparePart.GetType();
            int comparePartIndex = int.MaxValue;
            List<ActivityController> list = ActivityManager.Instance.GetOrderAllControllers();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    System.Type itActivityEntryType = list[i].GetEntryType;
                    if (itActivityEntryType == selfType)
                    {
                        selfIndex = i;
                    }
                    else if (itActivityEntryType == comparePartType)
                    {
                        comparePartIndex = i;
                    }
                }
                // For example, self type at index 1 and the other at index 4 gives -3, so this
                // entry sorts first.
                return selfIndex - comparePartIndex;
            }
        }

        return difValue;
    }

    ActivityPeriod GetPeriod()
    {
        if (ActivityManager.Instance == null)
        {
            MTDebug.LogError("ActivityManager.Instance is null when ActivityEntry GetPeriod");
            // Returning Closed keeps sorting working, and such an entry is then treated as not
            // pre-started.
            return ActivityPeriod.Closed;
        }
        return ActivityManager.Instance.GetPeriod(GetActivityType());
    }

    protected override void Update()
    {
        base.Update();
        if (this.state != State.Hide && this.state != State.None && GetTimeLabel() != null && GetUserModel() != null)
        {
            double timeLeftForDisplay = GetUserModel().timeLeftForDisplay;
            if (this._lastTimeLeft != timeLeftForDisplay)
            {
                // The int cast truncates any fractional time left before it is formatted.
                this.GetTimeLabel().text = UserInfo.FormatUnlimitedTime((int)timeLeftForDisplay);
                this._lastTimeLeft = timeLeftForDisplay;
            }
        }

    }

    public abstract ActivityType GetActivityType();
    protected abstract ActivityUserModel GetUserModel();

    protected abstract UnityEngine.UI.Text GetTimeLabel();
}
