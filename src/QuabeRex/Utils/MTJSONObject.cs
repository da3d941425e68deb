using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace QuabeRex.Utils
{
    /// <summary>
    /// A JSON value: o holds a Dictionary&lt;string, MTJSONObject&gt; (dict), a List&lt;MTJSONObject&gt;
    /// (list), a string, a number, a bool or null. Values added are wrapped, keeping an added
    /// MTJSONObject itself, so a list or dict added to a parent can still be filled afterwards.
    /// </summary>
    public class MTJSONObject
    {
        public object o;

        public MTJSONObject()
        {
        }

        public MTJSONObject(object value)
        {
            o = Unwrap(value);
        }

        public static MTJSONObject CreateDict()
        {
            return new MTJSONObject { o = new Dictionary<string, MTJSONObject>() };
        }

        public static MTJSONObject CreateList()
        {
            return new MTJSONObject { o = new List<MTJSONObject>() };
        }

        #region Kind and raw values

        public Dictionary<string, MTJSONObject> dict { get { return o as Dictionary<string, MTJSONObject>; } }

        public List<MTJSONObject> list { get { return o as List<MTJSONObject>; } }

        public bool isDict { get { return o is Dictionary<string, MTJSONObject>; } }

        public bool isList { get { return o is List<MTJSONObject>; } }

        public bool isNull { get { return o == null; } }

        /// <summary>Entries of a dict or items of a list; 0 for any other value.</summary>
        public int count
        {
            get
            {
                if (isDict) return dict.Count;
                if (isList) return list.Count;
                return 0;
            }
        }

        public string s
        {
            get
            {
                if (o == null || o is string) return (string)o;
                if (isDict || isList) return ToString();
                return Convert.ToString(o, CultureInfo.InvariantCulture);
            }
        }

        public int i { get { return o == null ? 0 : Convert.ToInt32(Number(o), CultureInfo.InvariantCulture); } }

        public float f { get { return o == null ? 0f : Convert.ToSingle(Number(o), CultureInfo.InvariantCulture); } }

        public bool b
        {
            get
            {
                if (o == null) return false;
                if (o is bool) return (bool)o;
                string str = o as string;
                if (str != null) return str == "1" || string.Equals(str, "true", StringComparison.OrdinalIgnoreCase);
                return Convert.ToDouble(o, CultureInfo.InvariantCulture) != 0;
            }
        }

        public long l { get { return o == null ? 0L : Convert.ToInt64(Number(o), CultureInfo.InvariantCulture); } }

        private double d { get { return o == null ? 0d : Convert.ToDouble(Number(o), CultureInfo.InvariantCulture); } }

        /// <summary>A whole-number text such as "12" is read as its number; a fraction rounds as Convert does.</summary>
        private static object Number(object value)
        {
            string str = value as string;
            if (str != null)
            {
                return double.Parse(str, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return value;
        }

        #endregion

        #region Entries

        public MTJSONObject this[string key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        public MTJSONObject this[int index]
        {
            get { return Get(index); }
            set { list[index] = Wrap(value); }
        }

        /// <summary>The entry under key, or null when this is not a dict or has no such key.</summary>
        public MTJSONObject Get(string key)
        {
            MTJSONObject value;
            return TryGet(key, out value) ? value : null;
        }

        /// <summary>The item at index, or null when this is not a list or the index is out of range.</summary>
        public MTJSONObject Get(int index)
        {
            List<MTJSONObject> items = list;
            if (items == null || index < 0 || index >= items.Count) return null;
            return items[index];
        }

        public bool TryGet(string key, out MTJSONObject value)
        {
            value = null;
            Dictionary<string, MTJSONObject> entries = dict;
            return entries != null && key != null && entries.TryGetValue(key, out value);
        }

        public int GetInt(string key, int def = 0)
        {
            MTJSONObject value = Get(key);
            return value == null || value.isNull ? def : value.i;
        }

        public long GetLong(string key, long def = 0)
        {
            MTJSONObject value = Get(key);
            return value == null || value.isNull ? def : value.l;
        }

        public float GetFloat(string key, float def = 0f)
        {
            MTJSONObject value = Get(key);
            return value == null || value.isNull ? def : value.f;
        }

        public double GetDouble(string key, double def = 0d)
        {
            MTJSONObject value = Get(key);
            return value == null || value.isNull ? def : value.d;
        }

        public bool GetBool(string key, bool def = false)
        {
            MTJSONObject value = Get(key);
            return value == null || value.isNull ? def : value.b;
        }

        public string GetString(string key, string def = null)
        {
            MTJSONObject value = Get(key);
            return value == null || value.isNull ? def : value.s;
        }

        /// <summary>Puts value under key, replacing what was there.</summary>
        public void Add(string key, object value)
        {
            dict[key] = Wrap(value);
        }

        /// <summary>Appends value to this list.</summary>
        public void Add(object value)
        {
            list.Add(Wrap(value));
        }

        /// <summary>Puts value under key; with overwrite false an existing entry is kept.</summary>
        public void Set(string key, object value, bool overwrite = true)
        {
            if (overwrite || !dict.ContainsKey(key))
            {
                Add(key, value);
            }
        }

        /// <summary>Puts value under key as it is, without turning its items into MTJSONObjects.</summary>
        public void UnsafelyAdd(string key, object value)
        {
            dict[key] = new MTJSONObject { o = value };
        }

        public bool Remove(string key)
        {
            Dictionary<string, MTJSONObject> entries = dict;
            return entries != null && entries.Remove(key);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        #endregion

        /// <summary>A deep copy: the copy's dicts and lists are its own.</summary>
        public MTJSONObject Clone()
        {
            if (isDict)
            {
                MTJSONObject copy = CreateDict();
                foreach (KeyValuePair<string, MTJSONObject> kvp in dict)
                {
                    copy.dict.Add(kvp.Key, kvp.Value == null ? null : kvp.Value.Clone());
                }
                return copy;
            }
            if (isList)
            {
                MTJSONObject copy = CreateList();
                foreach (MTJSONObject item in list)
                {
                    copy.list.Add(item == null ? null : item.Clone());
                }
                return copy;
            }
            return new MTJSONObject { o = o };
        }

        /// <summary>The value as compact JSON text.</summary>
        public override string ToString()
        {
            return MTJSON.Serialize(this);
        }

        private static MTJSONObject Wrap(object value)
        {
            MTJSONObject json = value as MTJSONObject;
            return json ?? new MTJSONObject(value);
        }

        /// <summary>
        /// The form o keeps for a value: dictionaries and lists become dicts and lists of
        /// MTJSONObjects, enums their number, other values stay as they are.
        /// </summary>
        private static object Unwrap(object value)
        {
            if (value == null || value is string) return value;
            MTJSONObject json = value as MTJSONObject;
            if (json != null) return json.o;
            if (value is Enum) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            IDictionary map = value as IDictionary;
            if (map != null)
            {
                Dictionary<string, MTJSONObject> entries = new Dictionary<string, MTJSONObject>();
                foreach (DictionaryEntry entry in map)
                {
                    entries[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Wrap(entry.Value);
                }
                return entries;
            }
            IEnumerable items = value as IEnumerable;
            if (items != null)
            {
                List<MTJSONObject> list = new List<MTJSONObject>();
                foreach (object item in items)
                {
                    list.Add(Wrap(item));
                }
                return list;
            }
            return value;
        }
    }
}
