/*
 * Marks one spot where an NPC can idle and says how it is used. It holds the point's type, the two
 * stand transforms a chat pair needs, and for a special point the required NPC, its animation and
 * a spawn chance. MapNPCManager calls IsActive each time it filters points, which combines an
 * activity block with a fresh random roll for special points.
 */
using System;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.UI;
using MTRandom = QuabeRex.Actions.MTRandom;
using QuabeRex.Actions;

public class MapNPCIdlePoint : MonoBehaviour {
    [Serializable]
    public enum IdlePointType
    {
        IdleChat = 1,
        IdleStand = 2,
        IdleSit = 3,
        IdleSpecial = 4,
    }
    public IdlePointType PointType = IdlePointType.IdleStand;
    public ActivityType unActiveActivity;
    public Transform ChatStandPos1;
    public Transform ChatStandPos2;
    [Tooltip("特殊点的NPC")]
    public string specialNPCName;
    [Tooltip("特殊点的闲置动画名")]
    public string specialAnimName;
    [Tooltip("特殊NPC随机点的随机几率，是指在满足条件下的随机几率")]
    public float specialNPCIdleRate = 1f;
    
	/// <summary>
	/// Only chat points need extra data, and both of their stand transforms must be set.
	/// </summary>
	public bool CheckPointVaild()
    {
        if (PointType == IdlePointType.IdleChat)
        {
            if (ChatStandPos1 == null || ChatStandPos2 == null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Because the special roll is redrawn on every call, two calls in a row can disagree.
    /// </summary>
    public bool IsActive()
    {
        if(unActiveActivity != ActivityType.Undefined)
        {
            if (ActivityManager.Instance.GetActivityPeriod(unActiveActivity) == ActivityPeriod.Started && ActivityManager.Instance.GetIsResReady(unActiveActivity))
            {
                return false;
            }
        }
        return SpecialRandomSucceed();
    }
    public bool SpecialRandomSucceed()
    {
        if (PointType != IdlePointType.IdleSpecial)
            return true;

        // With specialNPCIdleRate 0.3, a draw of 0.25 passes and 0.6 fails.
        float rate = MTRandom.GetRandomFloat(0,1f);
        return rate <= specialNPCIdleRate;
    }
    /// <summary>
    /// The first child becomes ChatStandPos1 and the second ChatStandPos2. Any other child count
    /// logs and changes nothing, and non-chat points are left as they are.
    /// </summary>
    public void AutoReference()
    {
        if (PointType == IdlePointType.IdleChat)
        {
            if (transform.childCount != 2)
            {
                Debug.LogError("子节点的数量不是2！！");
                return;
            }
            ChatStandPos1 = transform.GetChild(0);
            ChatStandPos2 = transform.GetChild(1);
        }
    }
}
