/*
 * While active, polls touch input each frame until any one enabled gesture (tap, two-finger pinch,
 * one-finger drag) is seen, then waits actionFinishWaitTimeLength seconds before ending the spring
 * event. Trigger arms it; End and Reverse disarm it.
 */
namespace CinemaDirector
{
    using UnityEngine;

    [CutsceneItem("Operation", "WaitingForOperation", CutsceneItemGenre.GlobalItem)]
    public class WaitingForOperationEvent : CinemaGlobalSpringEvent
    {
        /// <summary>
        /// Pixel threshold shared by the per-frame drag distance and the pinch spacing change.
        /// </summary>
        static float operationAgility = 3.0f;

        private bool _active = false;

        public bool waitClick = false;

        public bool waitScale = false;

        public bool waitDrag = false;

        /// <summary>
        /// Zero or negative ends the event on the first frame after a gesture, since the timer
        /// starts at zero and adds one frame's delta before the comparison.
        /// </summary>
        public float actionFinishWaitTimeLength = -1;
        private float _timeCount = -1;

        private bool _clickFinished = false;
        private bool _scaleFinished = false;
        private bool _dragFinished = false;

        protected override void OnTrigger()
        {
            SetActive(true);
        }

        protected override void OnEnd()
        {
            SetActive(false);
        }

        protected override void OnReverse()
        {
            SetActive(false);
        }

        private void Update()
        {
            if (_active)
            {
                // One enabled, finished gesture is enough; the event never requires every enabled
                // gesture.
                bool isOperationFinish = false;
                if (!isOperationFinish && waitClick )
                {
                    if (_clickFinished)
                    {
                        isOperationFinish = true;
                    }
                }

                if (!isOperationFinish && waitScale)
                {
                    if (_scaleFinished)
                    {
                        isOperationFinish = true;
                    }
                }

                if (!isOperationFinish && waitDrag)
                {
                    if (_dragFinished)
                    {
                        isOperationFinish = true;
                    }
                }

                if (isOperationFinish)
                {
                    // Example: a 1.5 s wait at 60 fps lets about 90 frames pass after the gesture
                    // before End is called.
                    if (_timeCount < 0)
                    {
                        _timeCount = 0;
                    }
                    _timeCount += Time.deltaTime;

                    if (actionFinishWaitTimeLength <= _timeCount)
                    {
                        End();
                    }
                }
                else
                {
                    // Input is sampled only until a gesture finishes; after that, frames only
                    // advance the timer.
                    CheckOperation();
                }
            }
        }

        private bool CheckClick()
        {
            return waitClick && !_clickFinished;
        }

        private bool CheckScale()
        {
            return waitScale && !_scaleFinished;
        }

        private bool CheckDrag()
        {
            return waitDrag && !_dragFinished;
        }

        private void CheckOperation()
        {
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (CheckDrag())
                    {
                        // Only a single frame's movement counts, so a slow drag of 2 pixels per
                        // frame never completes.
                        if (Input.GetTouch(0).deltaPosition.magnitude > operationAgility)
                        {
                            _dragFinished = true;
                        }
                    }
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // Any lone touch that lifts counts as a click, including the end of a drag.
                    if (CheckClick())
                    {
                        _clickFinished = true;
                    }
                }

            }
            else if (Input.touchCount == 2)
            {
                if (CheckScale())
                {
                    Vector2 orgpos1 = Input.GetTouch(0).position;
                    // Example: touches 100 px apart, each moving 2 px outward, give offmag = 100 -
                    // 104 = -4, beyond the threshold.
                    Vector2 newpos1 = orgpos1 + Input.GetTouch(0).deltaPosition;
                    Vector2 orgpos2 = Input.GetTouch(1).position;
                    Vector2 newpos2 = orgpos2 + Input.GetTouch(1).deltaPosition;
                    float offmag = (orgpos1 - orgpos2).magnitude - (newpos1 - newpos2).magnitude;
                    if (Mathf.Abs(offmag) > operationAgility)
                    {
                        _scaleFinished = true;
                    }
                }
            }
        }

        private void SetActive(bool active)
        {
            // Clearing every flag and the timer on both arm and disarm makes each trigger start
            // with no gesture seen.
            _active = active;

            _clickFinished = false;
            _scaleFinished = false;
            _dragFinished = false;
            _timeCount = -1f;
        }
    }
}
