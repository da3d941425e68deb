// Stands in for SimpleJSON: JSON.Parse giving a JSONNode tree read by key or index, with its value
// as text. src/ imports SimpleJSON and calls nothing of it; the MiniJSON stand-in does the parsing.
using System.Collections.Generic;
using System.Globalization;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(MiniJSON.Json.Deserialize(aJSON));
        }
    }

    public class JSONNode
    {
        readonly object _value;

        internal JSONNode(object value)
        {
            _value = value;
        }

        public JSONNode this[string aKey]
        {
            get
            {
                var dict = _value as Dictionary<string, object>;
                object v;
                return dict != null && dict.TryGetValue(aKey, out v) ? new JSONNode(v) : null;
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                var list = _value as List<object>;
                return list != null && aIndex >= 0 && aIndex < list.Count ? new JSONNode(list[aIndex]) : null;
            }
        }

        public int Count
        {
            get
            {
                var dict = _value as Dictionary<string, object>;
                if (dict != null)
                {
                    return dict.Count;
                }
                var list = _value as List<object>;
                return list != null ? list.Count : 0;
            }
        }

        public string Value
        {
            get { return _value == null ? "" : System.Convert.ToString(_value, CultureInfo.InvariantCulture); }
        }

        public override string ToString()
        {
            return MiniJSON.Json.Serialize(_value);
        }
    }
}
