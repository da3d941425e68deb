// Stands in for the Spine runtime's SkeletonJson: reads a skeleton exported as JSON into a
// SkeletonData. It keeps what the stand-in plays: the skins' names, the events ("events": name ->
// {int, float, string}) and each animation ("animations": name -> its timelines), whose length is
// the time of its last key in any timeline and whose "events" keys ({time, name, int, float, string})
// it carries. Bones, slots and attachments are not read: nothing is drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
    internal class SkeletonJson
    {
        internal SkeletonData ReadSkeletonData(string name, string json)
        {
            var root = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (root == null)
            {
                throw new Exception("Invalid skeleton JSON: " + name);
            }
            var data = new SkeletonData(name);
            data.exported = true;
            foreach (KeyValuePair<string, object> skin in Map(root, "skins"))
            {
                data.FindSkin(skin.Key);
            }
            foreach (KeyValuePair<string, object> entry in Map(root, "events"))
            {
                var values = entry.Value as Dictionary<string, object>;
                var eventData = new EventData(entry.Key);
                eventData.Int = (int)Number(values, "int", 0f);
                eventData.Float = Number(values, "float", 0f);
                eventData.String = Text(values, "string", "");
                data.Events.Add(eventData);
            }
            foreach (KeyValuePair<string, object> entry in Map(root, "animations"))
            {
                data.Add(ReadAnimation(entry.Key, entry.Value, data));
            }
            return data;
        }

        static Animation ReadAnimation(string name, object map, SkeletonData skeletonData)
        {
            var animation = new Animation(name, LastKeyTime(map));
            object keys;
            var timelines = map as Dictionary<string, object>;
            if (timelines == null || !timelines.TryGetValue("events", out keys) || !(keys is List<object>))
            {
                return animation;
            }
            foreach (object key in (List<object>)keys)
            {
                var values = (Dictionary<string, object>)key;
                EventData eventData = skeletonData.FindEvent(Text(values, "name", null));
                if (eventData == null)
                {
                    throw new Exception("Event not found: " + Text(values, "name", null));
                }
                var e = new Event(Number(values, "time", 0f), eventData);
                e.Int = (int)Number(values, "int", eventData.Int);
                e.Float = Number(values, "float", eventData.Float);
                e.String = Text(values, "string", eventData.String);
                animation.keyedEvents.Add(e);
            }
            animation.keyedEvents.Sort((a, b) => a.Time.CompareTo(b.Time));
            return animation;
        }

        // The latest "time" of any key under an animation's timelines.
        static float LastKeyTime(object node)
        {
            float last = 0f;
            var map = node as Dictionary<string, object>;
            var list = node as List<object>;
            if (map != null)
            {
                foreach (KeyValuePair<string, object> entry in map)
                {
                    last = Math.Max(last, entry.Key == "time" ? Convert.ToSingle(entry.Value) : LastKeyTime(entry.Value));
                }
            }
            else if (list != null)
            {
                foreach (object item in list)
                {
                    last = Math.Max(last, LastKeyTime(item));
                }
            }
            return last;
        }

        static Dictionary<string, object> Map(Dictionary<string, object> map, string name)
        {
            object value;
            return map.TryGetValue(name, out value) && value is Dictionary<string, object> ? (Dictionary<string, object>)value : new Dictionary<string, object>();
        }

        static float Number(Dictionary<string, object> map, string name, float defaultValue)
        {
            object value;
            return map != null && map.TryGetValue(name, out value) && value != null ? Convert.ToSingle(value) : defaultValue;
        }

        static string Text(Dictionary<string, object> map, string name, string defaultValue)
        {
            object value;
            return map != null && map.TryGetValue(name, out value) && value != null ? value.ToString() : defaultValue;
        }
    }
}
