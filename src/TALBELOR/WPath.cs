/*
 * Turns this object's child transforms into path data. Each child's position, forward, up and
 * WPathPoint settings are read in child order, then converted into per-point progress values,
 * speed keyframes and field-of-view entries. InitPathPoints gathers the raw lists and calls
 * CalcData, which must run RefreshPathPercent before RefreshPathSpeed because speeds are computed
 * from the progress values. AddInitPoint prepends an extra point and recalculates twice so the new
 * first segment takes the speed of the segment after it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TALBELOR
{
    public class WPath : MonoBehaviour
    {
        /// <summary>
        /// 小于0表示需要自动计算起始速度
        /// </summary>
        public float mInitSpeed = -1;
        /// <summary>
        /// Substituted by RefreshFovs for any point whose mFov is negative; being static, it is
        /// shared by every path.
        /// </summary>
        public static float s_defaultFov = 60;

        private List<Vector3> mChildrenPos = new List<Vector3>();
        private List<Vector3> mChildrenForward = new List<Vector3>();
        private List<Vector3> mChildrenUp = new List<Vector3>();
        private List<float> mTimes = new List<float>();
        private List<float> mChange2NextSpeedTimes = new List<float>();
        private List<float> mPointFovData = new List<float>();

        /// <summary>
        /// One progress value per point, set by RefreshPathPercent; stays null with fewer than two
        /// points.
        /// </summary>
        private float[] mPointPercent;
        /// <summary>
        /// Speed keyframes: x is a progress position, y the speed from there on, z unused.
        /// </summary>
        private List<Vector3> mSpeeds = new List<Vector3>();
        private List<Vector3> mPointFov = new List<Vector3>();
        /// <summary>
        /// Holds exactly one keyframe per point, without the extra speed-change keyframes that
        /// mSpeeds may contain.
        /// </summary>
        private List<Vector3> mSpeedsAtPoint = new List<Vector3>();

        private Transform mTrans;
        /// <summary>
        /// Not serialized, so each loaded instance starts false and Awake builds the data once.
        /// </summary>
        [System.NonSerialized]
        private bool mInited = false;

        void Awake()
        {
            mTrans = transform;
            if (!mInited)
            {
                mInited = true;
                InitPathPoints();
            }
        }

        void Update()
        {
        }

        void OnDrawGizmos()
        {
        }

        public void InitPathPoints()
        {
            mChildrenPos.Clear();
            mChildrenForward.Clear();
            mChildrenUp.Clear();
            mTimes.Clear();
            mPointFovData.Clear();
            mChange2NextSpeedTimes.Clear();
            mPointPercent = null;
            mSpeeds.Clear();
            mPointFov.Clear();
            mSpeedsAtPoint.Clear();
            int childCount = transform.childCount;
            // With no children every list stays empty and mPointPercent null, so GetPointPercent
            // would throw.
            if (childCount == 0 ) return;
            Transform t;
            WPathPoint pp;
            float time;
            for (int i = 0; i < childCount; i++)
            {
                t = transform.GetChild(i);
                pp = t.GetComponent<WPathPoint>();
                if (pp == null)
                {
                    // An added point carries its defaults: mTime 1, mTimeToNextSpeed and mFov -1.
                    pp = t.gameObject.AddComponent<WPathPoint>();
                }

                time = pp.mTime;
                mTimes.Add(time);
                mChildrenPos.Add(t.position);
                mChildrenForward.Add(t.forward);
                mChildrenUp.Add(t.up);

                mPointFovData.Add(pp.mFov);
                mChange2NextSpeedTimes.Add(pp.mTimeToNextSpeed);
            }

            CalcData();
        }

        public void CalcData()
        {
            // Fewer than two points form no segment, so all derived data is skipped.
            if (mChildrenPos.Count < 2)
                return;

            RefreshPathPercent();
            RefreshPathSpeed();
            RefreshFovs();
        }

        /// <summary>
        /// 获取从开始到当前点的路程百分比
        /// </summary>
        private void RefreshPathPercent()
        {
            mPointPercent = null;
            int pointCount = mChildrenPos.Count;
            if (pointCount >= 2)
            {
                mPointPercent = new float[pointCount];
                // The call is relied on to fill one value per point, read afterwards as that
                // point's progress along the path.
                iTween.PathLength(mChildrenPos.ToArray(), mPointPercent);
            }
        }

        private void RefreshFovs()
        {
            mPointFov.Clear();
            for (int i = 0; i < mPointFovData.Count; i++)
            {
                // Only x carries the fov; a negative mFov becomes s_defaultFov.
                mPointFov.Add(new Vector3(mPointFovData[i] < 0 ? s_defaultFov : mPointFovData[i], 0, 0));
            }
        }

        /// <summary>
        /// 这里计算所有速度，每个速度到下个速度拆分成匀速曲线
        /// </summary>
        private void RefreshPathSpeed()
        {
            mSpeeds.Clear();
            // Index 0 is a placeholder, overwritten after the loop.
            mSpeeds.Add(Vector3.zero);
            mSpeedsAtPoint.Clear();
            mSpeedsAtPoint.Add(Vector3.zero);
            float[] change2NextSpeedTimes = GetChange2NextSpeedTimes();
            // Segment i-1 to i uses point i's mTime; e.g. progress 0.2 to 0.6 over time 2 gives
            // speed 0.2.
            for (int i = 1; i < mChildrenPos.Count; i++)
            {
                float percentSectionEnd = GetPointPercent(i);
                float percentSectionBegin = GetPointPercent(i - 1);
                float time = GetTime(i);
                // A zero mTime makes this speed infinite or NaN.
                float speedValue = (percentSectionEnd - percentSectionBegin) / time;
                // With that example and mTimeToNextSpeed 0.5 on point i-1, an extra keyframe at
                // 0.2 + 0.4 * 0.5 / 2 = 0.3 already carries speed 0.2, so the new speed is reached
                // there and held to the segment end.
                if (change2NextSpeedTimes[i - 1] >= 0)
                {
                    mSpeeds.Add(new Vector3(percentSectionBegin + (percentSectionEnd - percentSectionBegin) * change2NextSpeedTimes[i - 1] / time, speedValue, 0));
                }
                mSpeeds.Add(new Vector3(percentSectionEnd, speedValue, 0));

                mSpeedsAtPoint.Add(new Vector3(percentSectionEnd, speedValue, 0));
            }
            // With mInitSpeed negative the first keyframe copies the next one, progress position
            // included; otherwise it starts at 0 with mInitSpeed plus 0.01.
            if (mInitSpeed < 0 && mChildrenPos.Count > 0)
                mSpeeds[0] = mSpeeds[1];
            else
                mSpeeds[0] = new Vector3(0, mInitSpeed + 0.01f, 0);
            mSpeedsAtPoint[0] = mSpeeds[0];
        }
        public Vector3[] GetPointsPos()
        {
            return mChildrenPos.ToArray();
        }

        public Vector3[] GetPointsForward()
        {
            return mChildrenForward.ToArray();
        }

        public Vector3[] GetPointsUp()
        {
            return mChildrenUp.ToArray();
        }

        public Vector3[] GetSpeeds()
        {
            return mSpeeds.ToArray();
        }

        public float[] GetPointPercents()
        {
            // Returns the stored array, not a copy, so writes into it change this path's data.
            return mPointPercent;
        }

        private float[] GetChange2NextSpeedTimes()
        {
            return mChange2NextSpeedTimes.ToArray();
        }

        public Vector3[] GetFovs()
        {
            return mPointFov.ToArray();
        }

        public float GetPointPercent(int ptindex)
        {
            return mPointPercent[ptindex];
        }

        public float GetTime(int ptindex)
        {
            return mTimes[ptindex];
        }

        public Vector3[] GetSpeedAtPoints()
        {
            return mSpeedsAtPoint.ToArray();
        }

        public void AddInitPoint(Vector3 pos, Vector3 forward, Vector3 up, float fov)
        {
            mChildrenPos.Insert(0, pos);
            mChildrenForward.Insert(0, forward);
            mChildrenUp.Insert(0, up);
            mTimes.Insert(0, 0);
            mChange2NextSpeedTimes.Insert(0, -1);
            mPointFovData.Insert(0, fov);
            CalcData();

            // Needs at least two existing points. The first pass fills index 2, the speed of the
            // segment after the old first point; the new point's progress divided by that speed
            // becomes the time for segment 0 to 1, and the second pass applies it.
            float time = GetPointPercents()[1] / GetSpeedAtPoints()[2].y;
            mTimes[1] = time;
            CalcData();
        }
    }
}
