// Stands in for Cinema Director's timeline items: TimelineItem (an item at a fire time on a track of
// a cutscene), TimelineAction (one that lasts Duration), TimelineActionFixed (an action on a clip,
// with in and out times), and the bases of the items in src/CinemaDirector/: CinemaGlobalEvent,
// CinemaGlobalAction, CinemaActorEvent and CinemaActorAction (actor items act on each actor of
// their track group). The Cutscene player calls them through the internal Fire/Tick/Finish/Hold.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace CinemaDirector
{
    public abstract class TimelineItem : MonoBehaviour
    {
        [SerializeField]
        protected float firetime;

        // An item that sets this false is one that a skip of its cutscene stops at (Cutscene.Skip).
        protected internal bool skippable = true;

        public float Firetime
        {
            get { return firetime; }
            set { firetime = value; }
        }

        public Cutscene Cutscene
        {
            get { return GetComponentInParent<Cutscene>(); }
        }

        public TimelineTrack TimelineTrack
        {
            get { return transform.parent == null ? null : transform.parent.GetComponent<TimelineTrack>(); }
        }

        public virtual void Initialize()
        {
        }

        public virtual void SetDefaults()
        {
        }

        public virtual void SetDefaults(UnityEngine.Object PairedItem)
        {
        }

        public virtual void Stop()
        {
        }

        // The player's calls: at the fire time, each frame while an action runs, at an action's end,
        // on pause (true) and resume (false), and when a skip passes an item already fired.
        internal virtual void Fire()
        {
        }

        internal virtual void Tick(float time, float deltaTime)
        {
        }

        internal virtual void Finish()
        {
        }

        internal virtual void Hold(bool paused)
        {
        }

        internal virtual void SkipFired()
        {
        }

        internal virtual void Halt()
        {
            Stop();
        }

        internal void EachActor(Action<GameObject> act)
        {
            foreach (Transform actor in GetActors())
            {
                act(actor.gameObject);
            }
        }

        // The actors of the track group that holds this item.
        public List<Transform> GetActors()
        {
            var actors = new List<Transform>();
            ActorTrackGroup group = GetComponentInParent<ActorTrackGroup>();
            if (group != null && group.Actor != null)
            {
                actors.Add(group.Actor);
            }
            return actors;
        }
    }

    public abstract class TimelineAction : TimelineItem
    {
        [SerializeField]
        protected float duration;

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public float EndTime
        {
            get { return firetime + duration; }
        }
    }

    // Its items (CinemaAudio) declare Trigger, UpdateTime, End, Pause and Resume of their own, which
    // the player calls by name.
    public abstract class TimelineActionFixed : TimelineAction
    {
        [SerializeField]
        float inTime;

        [SerializeField]
        float outTime = 1f;

        [SerializeField]
        float itemLength;

        public float InTime
        {
            get { return inTime; }
            set { inTime = value; }
        }

        public float OutTime
        {
            get { return outTime; }
            set { outTime = value; }
        }

        public float ItemLength
        {
            get { return itemLength; }
            set { itemLength = value; }
        }

        void CallOwn(string name, params object[] args)
        {
            Type[] types = Array.ConvertAll(args, a => a.GetType());
            MethodInfo method = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, types, null);
            if (method != null && method.DeclaringType != typeof(TimelineActionFixed))
            {
                method.Invoke(this, args);
            }
        }

        internal override void Fire()
        {
            CallOwn("Trigger");
        }

        internal override void Tick(float time, float deltaTime)
        {
            CallOwn("UpdateTime", time, deltaTime);
        }

        internal override void Finish()
        {
            CallOwn("End");
        }

        internal override void Hold(bool paused)
        {
            CallOwn(paused ? "Pause" : "Resume");
        }
    }

    public abstract class CinemaGlobalEvent : TimelineItem
    {
        public virtual void Trigger()
        {
        }

        public virtual void Reverse()
        {
        }

        public virtual void Skip()
        {
        }

        internal override void Fire()
        {
            Trigger();
        }

        internal override void SkipFired()
        {
            Skip();
        }
    }

    public abstract class CinemaGlobalAction : TimelineAction
    {
        public virtual void Trigger()
        {
        }

        public virtual void UpdateTime(float time, float deltaTime)
        {
        }

        public virtual void End()
        {
        }

        public virtual void SetTime(float time, float deltaTime)
        {
        }

        public virtual void ReverseTrigger()
        {
        }

        public virtual void ReverseEnd()
        {
        }

        public virtual void Pause()
        {
        }

        public virtual void Resume()
        {
        }

        internal override void Fire()
        {
            Trigger();
        }

        internal override void Tick(float time, float deltaTime)
        {
            UpdateTime(time, deltaTime);
        }

        internal override void Finish()
        {
            End();
        }

        internal override void Hold(bool paused)
        {
            if (paused)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }
    }

    public abstract class CinemaActorEvent : TimelineItem
    {
        public virtual void Initialize(GameObject actor)
        {
        }

        public virtual void Trigger(GameObject actor)
        {
        }

        public virtual void Reverse(GameObject actor)
        {
        }

        public virtual void Stop(GameObject actor)
        {
        }

        internal override void Fire()
        {
            EachActor(Trigger);
        }

        internal override void Halt()
        {
            EachActor(Stop);
        }
    }

    public abstract class CinemaActorAction : TimelineAction
    {
        public virtual void Trigger(GameObject actor)
        {
        }

        public virtual void UpdateTime(GameObject actor, float time, float deltaTime)
        {
        }

        public virtual void End(GameObject actor)
        {
        }

        public virtual void Stop(GameObject actor)
        {
        }

        public virtual void SetTime(GameObject actor, float time, float deltaTime)
        {
        }

        public virtual void ReverseTrigger(GameObject actor)
        {
        }

        public virtual void ReverseEnd(GameObject actor)
        {
        }

        public virtual void Pause(GameObject actor)
        {
        }

        public virtual void Resume(GameObject actor)
        {
        }

        internal override void Fire()
        {
            EachActor(Trigger);
        }

        internal override void Tick(float time, float deltaTime)
        {
            EachActor(actor => UpdateTime(actor, time, deltaTime));
        }

        internal override void Finish()
        {
            EachActor(End);
        }

        internal override void Hold(bool paused)
        {
            EachActor(paused ? (Action<GameObject>)Pause : Resume);
        }

        internal override void Halt()
        {
            EachActor(Stop);
        }
    }
}
