// Stands in for the Spine runtime's AnimationState, AnimationStateData and TrackEntry: tracks of
// animations set or queued by name, moved on by Update. An entry's Complete is raised each time its
// time passes the end of its animation (every loop when looping), End when it leaves its track, and
// Start when it begins; the Delay of the entry playing holds its time back by that long. Event is
// raised (on the entry, then on the state) for each event keyed on the entry's animation (from the
// skeleton data) as its time passes the key, before the Complete of that step. Mix times only bring
// a queued entry in earlier (its delay counts from the end of the entry before, less their mix), as
// nothing is drawn.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        public float defaultMix;
        readonly Dictionary<string, float> _mixes = new Dictionary<string, float>();

        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; private set; }

        public float DefaultMix
        {
            get { return defaultMix; }
            set { defaultMix = value; }
        }

        public void SetMix(string fromName, string toName, float duration)
        {
            _mixes[fromName + "\n" + toName] = duration;
        }

        public float GetMix(Animation from, Animation to)
        {
            float duration;
            if (from != null && to != null && _mixes.TryGetValue(from.Name + "\n" + to.Name, out duration))
            {
                return duration;
            }
            return defaultMix;
        }
    }

    public class TrackEntry
    {
        public Animation animation;
        internal TrackEntry next;
        int _completedLoops;

        // Where the animation stood when its events were last taken; below 0 before the first step.
        internal float animationLast = -1f;

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            this.animation = animation;
            Loop = loop;
            TimeScale = 1f;
            AnimationEnd = animation.Duration;
        }

        public Animation Animation
        {
            get { return animation; }
        }

        public int TrackIndex { get; private set; }

        public bool Loop { get; set; }

        public float TimeScale { get; set; }

        public float Delay { get; set; }

        public float TrackTime { get; set; }

        public float AnimationStart { get; set; }

        public float AnimationEnd { get; set; }

        // Where in its animation the entry is: looping entries wrap, others stop at the end.
        public float AnimationTime
        {
            get
            {
                float length = AnimationEnd - AnimationStart;
                if (length <= 0f)
                {
                    return AnimationStart;
                }
                if (Loop)
                {
                    return AnimationStart + TrackTime % length;
                }
                return System.Math.Min(AnimationStart + TrackTime, AnimationEnd);
            }
        }

        // Moves the entry's time on and says how many ends of its animation it passed.
        internal int Advance(float delta)
        {
            TrackTime += delta;
            float length = AnimationEnd - AnimationStart;
            int ends;
            if (length <= 0f)
            {
                ends = 1;
            }
            else if (Loop)
            {
                ends = (int)(TrackTime / length);
            }
            else
            {
                ends = TrackTime >= length ? 1 : 0;
            }
            int passed = ends - _completedLoops;
            _completedLoops = ends;
            return passed;
        }

        internal void RaiseStart()
        {
            if (Start != null)
            {
                Start(this);
            }
        }

        internal void RaiseEnd()
        {
            if (End != null)
            {
                End(this);
            }
        }

        internal void RaiseEvent(Event e)
        {
            if (Event != null)
            {
                Event(this, e);
            }
        }

        internal void RaiseComplete()
        {
            if (Complete != null)
            {
                Complete(this);
            }
        }

        public override string ToString()
        {
            return animation == null ? "<none>" : animation.Name;
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        public AnimationState(AnimationStateData data)
        {
            Data = data;
            TimeScale = 1f;
        }

        public AnimationStateData Data { get; private set; }

        public float TimeScale { get; set; }

        // Drops every handler of Complete, so that a component can subscribe afresh.
        public void ResetComplete()
        {
            Complete = null;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Find(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry current = GetCurrent(trackIndex);
            var entry = new TrackEntry(trackIndex, animation, loop);
            if (current != null)
            {
                current.next = null;
                EndEntry(current);
            }
            SetCurrent(trackIndex, entry);
            StartEntry(entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Find(animationName), loop, delay);
        }

        // A delay of zero or less counts from the end of the entry before it.
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                TrackEntry first = SetAnimation(trackIndex, animation, loop);
                first.Delay = delay;
                return first;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            var entry = new TrackEntry(trackIndex, animation, loop);
            if (delay <= 0f)
            {
                delay += last.AnimationEnd - last.AnimationStart - Data.GetMix(last.animation, animation);
            }
            entry.Delay = System.Math.Max(0f, delay);
            last.next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                ClearTrack(i);
            }
            _tracks.Clear();
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
            {
                return;
            }
            _tracks[trackIndex] = null;
            current.next = null;
            EndEntry(current);
        }

        // Moves every track on by delta seconds (scaled by TimeScale and each entry's TimeScale),
        // raising Complete when an entry passes its end and starting queued entries when due.
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry current = _tracks[i];
                if (current == null)
                {
                    continue;
                }
                float entryDelta = delta * current.TimeScale;
                if (current.Delay > 0f)
                {
                    float wait = System.Math.Min(current.Delay, entryDelta);
                    current.Delay -= wait;
                    entryDelta -= wait;
                }
                TrackEntry next = current.next;
                if (next != null && current.TrackTime + entryDelta >= next.Delay)
                {
                    float carried = current.TrackTime + entryDelta - next.Delay;
                    Step(current, next.Delay - current.TrackTime);
                    if (_tracks[i] != current)
                    {
                        continue;
                    }
                    EndEntry(current);
                    next.Delay = 0f;
                    SetCurrent(i, next);
                    StartEntry(next);
                    if (_tracks[i] == next)
                    {
                        Step(next, carried);
                    }
                    continue;
                }
                Step(current, entryDelta);
            }
        }

        // Moves an entry on: the events keyed on its animation that its time passed, then its completions.
        void Step(TrackEntry entry, float delta)
        {
            int ends = entry.Advance(delta);
            float time = entry.AnimationTime;
            var fired = new ExposedList<Event>();
            entry.animation.FiredEvents(entry.animationLast, time, fired);
            entry.animationLast = time;
            foreach (Event e in fired)
            {
                entry.RaiseEvent(e);
                if (Event != null)
                {
                    Event(entry, e);
                }
            }
            Completions(entry, ends);
        }

        Animation Find(string animationName)
        {
            Animation animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null)
            {
                throw new System.ArgumentException("Animation not found: " + animationName, "animationName");
            }
            return animation;
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (_tracks.Count <= trackIndex)
            {
                _tracks.Add(null);
            }
            _tracks[trackIndex] = entry;
        }

        void StartEntry(TrackEntry entry)
        {
            entry.RaiseStart();
            if (Start != null)
            {
                Start(entry);
            }
        }

        void EndEntry(TrackEntry entry)
        {
            entry.RaiseEnd();
            if (End != null)
            {
                End(entry);
            }
        }

        void Completions(TrackEntry entry, int count)
        {
            for (int k = 0; k < count; k++)
            {
                entry.RaiseComplete();
                if (Complete != null)
                {
                    Complete(entry);
                }
            }
        }
    }
}
