/*
 * Runs the WEvent components found under another object as one event and finishes once every one
 * of them reports finished. OnStart collects them and passes on this event's drama, and OnUpdate
 * polls them each frame.
 */
using UnityEngine;

namespace TALBELOR
{
    public class WEventPlayOther : WEvent
    {
        /// <summary>
        /// 引用播放事件的对象
        /// </summary>
        public GameObject eventObj;
        /// <summary>
        /// 播放事件的事件组
        /// </summary>
        public WEvent[] mEvents;

        protected override void OnStart()
        {
            // GetComponentsInChildren also includes components on eventObj itself.
            mEvents = eventObj.GetComponentsInChildren<WEvent>();
            foreach (var item in mEvents) {
                item.SetDrama(mDrama);
            }
        }

        protected override void OnUpdate()
        {
            // An empty array passes the loop, so OnFinish is reached at once.
            if (mEvents != null)
            {
                //  检测子对象是否都完成
                foreach (var item in mEvents)
                {
                    if (!item.IsFinish())
                        return;
                }
                OnFinish();
            }
        }

        public override string GetEventType()
        {
            return "WEventPlayOther";
        }
    }

}
