// Stands in for the Spine runtime's skeleton data (Spine.SkeletonData, Animation, Skin, EventData,
// Event, ExposedList). A SkeletonData read from a skeleton's exported JSON (SkeletonJson) holds the
// animations, skins and events listed there: an animation lasts until its last key and carries the
// events keyed on it; an animation it does not list is not found, as in the library. Without an
// exported file (SkeletonDataAsset with no skeletonJSON) a SkeletonData starts with only the "default"
// skin and makes each animation or skin the first time it is looked up by name; such an animation
// lasts DefaultDuration seconds and carries no events.
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        readonly List<T> _items = new List<T>();

        public int Count
        {
            get { return _items.Count; }
        }

        public T[] Items
        {
            get { return _items.ToArray(); }
        }

        internal void Add(T item)
        {
            _items.Add(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class Animation
    {
        // The length given to every animation, as there is no skeleton data to read it from.
        internal const float DefaultDuration = 1f;

        public string name;
        public float duration;

        // The keyed events (the event timeline), in time order.
        internal readonly List<Event> keyedEvents = new List<Event>();

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name
        {
            get { return name; }
        }

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        // Poses the skeleton as the animation stands at time (nothing is drawn, so no bone moves) and
        // adds to events those keyed after lastTime up to time, wrapping at the end when looping.
        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events, float alpha, bool setupPose, bool mixingOut)
        {
            if (skeleton == null)
            {
                throw new System.ArgumentNullException("skeleton");
            }
            if (loop && duration != 0f)
            {
                time %= duration;
                if (lastTime > 0f)
                {
                    lastTime %= duration;
                }
            }
            if (events != null)
            {
                FiredEvents(lastTime, time, events);
            }
        }

        // The event timeline's part of Apply: each event keyed after lastTime and by time; when the
        // time has wrapped (lastTime > time), those to the end and then those from the start. A
        // lastTime below 0 (the first apply) takes an event keyed at 0.
        internal void FiredEvents(float lastTime, float time, ExposedList<Event> fired)
        {
            if (lastTime > time)
            {
                FiredEvents(lastTime, float.MaxValue, fired);
                lastTime = -1f;
            }
            foreach (Event e in keyedEvents)
            {
                if (e.Time > lastTime && e.Time <= time)
                {
                    fired.Add(e);
                }
            }
        }
    }

    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public int Int { get; set; }

        public float Float { get; set; }

        public string String { get; set; }
    }

    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public EventData Data { get; private set; }

        public float Time { get; private set; }

        public int Int { get; set; }

        public float Float { get; set; }

        public string String { get; set; }

        public override string ToString()
        {
            return Data.Name;
        }
    }

    public class SkeletonData
    {
        readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();
        readonly ExposedList<Skin> _skins = new ExposedList<Skin>();
        readonly ExposedList<EventData> _events = new ExposedList<EventData>();

        // True when read from an exported file: only the animations it lists are found.
        internal bool exported;

        public SkeletonData(string name)
        {
            Name = name;
            DefaultSkin = new Skin("default");
            _skins.Add(DefaultSkin);
        }

        public string Name { get; set; }

        public Skin DefaultSkin { get; private set; }

        public ExposedList<Skin> Skins
        {
            get { return _skins; }
        }

        public ExposedList<EventData> Events
        {
            get { return _events; }
        }

        internal void Add(Animation animation)
        {
            _animations[animation.Name] = animation;
        }

        public EventData FindEvent(string eventDataName)
        {
            foreach (EventData data in _events)
            {
                if (data.Name == eventDataName)
                {
                    return data;
                }
            }
            return null;
        }

        public Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName))
            {
                return null;
            }
            Animation animation;
            if (!_animations.TryGetValue(animationName, out animation) && !exported)
            {
                animation = new Animation(animationName, Animation.DefaultDuration);
                _animations.Add(animationName, animation);
            }
            return animation;
        }

        public Skin FindSkin(string skinName)
        {
            foreach (Skin skin in _skins)
            {
                if (skin.Name == skinName)
                {
                    return skin;
                }
            }
            var made = new Skin(skinName);
            _skins.Add(made);
            return made;
        }
    }
}
