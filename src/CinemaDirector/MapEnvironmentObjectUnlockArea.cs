/*
 * Global cutscene action that drives the lock value of up to two MapAreaObjectLists. Awake
 * resolves the lists from scene paths. Trigger initializes their render lists and, if Immediately
 * is set, applies the final value at once. Otherwise SetTime interpolates across Duration. End,
 * Stop and ReverseTrigger all apply the final value, TurnLock ? 1 : 0.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("HopEvncontroller", "Unlock Area", CutsceneItemGenre.GlobalItem)]
    public class MapEnvironmentObjectUnlockArea : CinemaGlobalAction
    {
    
        public MapAreaObjectList MapAreaObjectList1;
        public string MapAreaObjectListPath1;

        public MapAreaObjectList MapAreaObjectList2;
        public string MapAreaObjectListPath2;

        public bool TurnLock = false;

        public bool Immediately = false;

        private void Awake()
        {
            // A path that finds an object replaces any list assigned in the inspector. A path that
            // matches nothing leaves the assigned list in place.
            if (MapAreaObjectListPath1 != null)
            {
                var startObject = GameObject.Find(MapAreaObjectListPath1);
                if (startObject)
                {
                    MapAreaObjectList1 = startObject.GetComponent<MapAreaObjectList>();
                }
            }

            if (MapAreaObjectListPath2 != null)
            {
                var startObject = GameObject.Find(MapAreaObjectListPath2);
                if (startObject)
                {
                    MapAreaObjectList2 = startObject.GetComponent<MapAreaObjectList>();
                }
            }
        }

        public override void Trigger()
        {

            if (MapAreaObjectList1 != null)
            {
                // Render lists are initialized on every trigger, before any SetLock call.
                MapAreaObjectList1.InitRenderList();
            }

            if (MapAreaObjectList2 != null)
            {
                MapAreaObjectList2.InitRenderList();
            }


            // With Immediately set, SetTime never touches the lists, so the value is fixed at
            // trigger time.
            if (Immediately)
            {
                if (MapAreaObjectList1 != null)
                {
                    MapAreaObjectList1.SetLock(TurnLock ? 1 : 0);
                }

                if (MapAreaObjectList2 != null)
                {
                    MapAreaObjectList2.SetLock(TurnLock ? 1 : 0);
                }
            }
        }

        public override void UpdateTime(float time, float deltaTime)
        {
            SetTime(time, deltaTime);
        }

        public override void End()
        {
            // Ensures the end state even if updates skipped the last frame or the action was
            // stopped part way.
            if (MapAreaObjectList1 != null)
                MapAreaObjectList1.SetLock(TurnLock ? 1 : 0);
            if(MapAreaObjectList2 != null)
                MapAreaObjectList2.SetLock(TurnLock ? 1 : 0);
        }

        public override void Stop()
        {
            End();
        }

        /// <summary>
        /// Running backwards into the action applies the final value, not the starting one.
        /// </summary>
        public override void ReverseTrigger()
        {
            End();
        }

        public override void ReverseEnd()
        {
        }

        public override void SetTime(float time, float deltaTime)
        {

            // Times outside 0 to Duration change nothing here; the final value comes from End.
            if (time < 0)
            {

            }
            else if(0 <= time && time <= Duration)
            {
                if (!Immediately)
                {
                    // Progress from 0 to 1. With Duration 0.3 and time 0.15, r is 0.5. When
                    // unlocking, r is inverted, so the lock value runs from 1 down to 0; at time
                    // 0.3 that gives 0.
                    float r = time / Duration;
                    if (!TurnLock)
                        r = 1.0f - r;

                    if (MapAreaObjectList1 != null)
                        MapAreaObjectList1.SetLock(r);

                    if (MapAreaObjectList2 != null)
                        MapAreaObjectList2.SetLock(r);
                }
            }
            else
            {
                

            }
        }


        public override void SetDefaults()
        {
            // Default is a 0.3 second gradual unlock.
            duration = 0.3f;
            Immediately = false;
            TurnLock = false;
        }

    }
}
