/*
 * Serializable activity entry holding a type, a priority and its own copy of a list of conflicting
 * activity types.
 */
using System.Collections.Generic;

[System.Serializable]
public class ActivityOpenItem
{
    public ActivityType activityType;
    public int activityPriority;
    public List<ActivityType> conflictActGroup;

    public ActivityOpenItem(ActivityType typeValue, int activityPriorityValue, List<ActivityType> conflictGroupValue)
    {
        activityType = typeValue;
        activityPriority = activityPriorityValue;

        // Elements are copied into a new list, so later changes to the caller's list do not reach
        // this item; a null conflictGroupValue makes the foreach throw.
        conflictActGroup = new List<ActivityType>();

        foreach (var item in conflictGroupValue)
        {
            conflictActGroup.Add(item);
        }
    }
}
