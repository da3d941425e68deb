// Stands in for the Spine runtime's skeleton data (Spine.SkeletonData, Animation, Skin, EventData,
// ExposedList). There are no exported skeleton files here, so a SkeletonData starts with only the
// "default" skin and makes each animation or skin the first time it is looked up by name; every
// animation lasts DefaultDuration seconds.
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

        // Poses the skeleton as the animation stands at time; with no timelines (no skeleton data)
        // there is nothing to pose.
        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events, float alpha, bool setupPose, bool mixingOut)
        {
            if (skeleton == null)
            {
                throw new System.ArgumentNullException("skeleton");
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
    }

    public class Event
    {
        public Event(EventData data)
        {
            Data = data;
        }

        public EventData Data { get; private set; }
    }

    public class SkeletonData
    {
        readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();
        readonly ExposedList<Skin> _skins = new ExposedList<Skin>();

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

        public Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName))
            {
                return null;
            }
            Animation animation;
            if (!_animations.TryGetValue(animationName, out animation))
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
