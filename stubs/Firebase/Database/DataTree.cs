// Stand-in for the Firebase Realtime Database (Firebase.Database): the in-memory JSON tree.
// Nodes are Dictionary<string, object>, List<object>, string, bool, long or double; an absent
// node is null. A node is never changed once it is in the tree: a write copies the nodes along
// its path, so snapshots can keep the nodes they were given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    internal static class DataTree
    {
        public static string[] SplitPath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            List<string> segments = new List<string>();
            foreach (string segment in path.Split('/'))
            {
                if (segment.Length == 0)
                {
                    continue;
                }
                CheckKey(segment);
                segments.Add(segment);
            }
            return segments.ToArray();
        }

        /// <summary>
        /// Firebase also refuses keys longer than 768 bytes and data nested deeper than 32 levels,
        /// but this stub checks neither length nor depth, so such writes succeed here and would
        /// fail there.
        /// </summary>
        public static void CheckKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new DatabaseException("Invalid key: empty");
            }
            foreach (char c in key)
            {
                if (c == '.' || c == '#' || c == '$' || c == '[' || c == ']' || c == '/' || c < 32 || c == 127)
                {
                    throw new DatabaseException("Invalid key '" + key + "': keys must not contain '/', '.', '#', '$', '[', ']' or control characters");
                }
            }
        }

        // Turns a value the app writes into a tree node (a fresh object, never shared).
        public static object Normalise(object value, long now)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case bool b:
                    return b;
                case int _:
                case long _:
                case short _:
                case sbyte _:
                case byte _:
                case ushort _:
                case uint _:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case ulong u:
                    return u <= long.MaxValue ? (object)(long)u : (double)u;
                case float _:
                case double _:
                case decimal _:
                    double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    if (double.IsNaN(d) || double.IsInfinity(d))
                    {
                        throw new DatabaseException("Invalid number: " + d);
                    }
                    return d;
                case JToken token:
                    return Normalise(FromJToken(token), now);
                case IDictionary dictionary:
                    if (IsTimestamp(dictionary))
                    {
                        return now;
                    }
                    Dictionary<string, object> node = new Dictionary<string, object>();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        AddChild(node, Convert.ToString(entry.Key, CultureInfo.InvariantCulture), entry.Value, now);
                    }
                    return node.Count == 0 ? null : node;
                case IEnumerable<KeyValuePair<string, object>> pairs:
                    Dictionary<string, object> map = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, object> pair in pairs)
                    {
                        AddChild(map, pair.Key, pair.Value, now);
                    }
                    return map.Count == 0 ? null : map;
                case IList list:
                    return NormaliseList(list, now);
            }
            throw new DatabaseException("Cannot store a value of type " + value.GetType().FullName);
        }

        private static void AddChild(Dictionary<string, object> node, string key, object value, long now)
        {
            CheckKey(key);
            object child = Normalise(value, now);
            if (child != null)
            {
                node[key] = child;
            }
        }

        // Like the service: an array with holes is kept as an object keyed by index.
        private static object NormaliseList(IList list, long now)
        {
            // Firebase turns a stored object back into an array on read when its keys are integers
            // and more than half of the indices up to the largest are filled, so [a, null, c]
            // reads as a list with a null slot; this stub instead keeps any list with a hole as an
            // object keyed by index, here {"0": a, "2": c}.
            List<object> items = new List<object>();
            Dictionary<string, object> byIndex = new Dictionary<string, object>();
            bool hasHoles = false;
            for (int i = 0; i < list.Count; i++)
            {
                object item = Normalise(list[i], now);
                if (item == null)
                {
                    hasHoles = true;
                    continue;
                }
                items.Add(item);
                byIndex[i.ToString(CultureInfo.InvariantCulture)] = item;
            }
            if (items.Count == 0)
            {
                return null;
            }
            return hasHoles ? byIndex : items;
        }

        private static bool IsTimestamp(IDictionary dictionary)
        {
            return dictionary.Count == 1 && dictionary.Contains(".sv") && "timestamp".Equals(dictionary[".sv"]);
        }

        public static object ParseJson(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException(nameof(json));
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    return FromJToken(JToken.ReadFrom(reader));
                }
            }
            catch (JsonException e)
            {
                throw new DatabaseException("Invalid JSON: " + e.Message);
            }
        }

        private static object FromJToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> node = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        node[property.Name] = FromJToken(property.Value);
                    }
                    return node;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(FromJToken(item));
                    }
                    return list;
                case JTokenType.Integer:
                    object integer = ((JValue)token).Value;
                    return integer is BigInteger big ? (object)(double)big : Convert.ToInt64(integer, CultureInfo.InvariantCulture);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
            }
        }

        public static string ToJson(object node)
        {
            return node == null ? null : JsonConvert.SerializeObject(Copy(node));
        }

        public static object Get(object node, string[] path)
        {
            foreach (string key in path)
            {
                node = GetChild(node, key);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        private static object GetChild(object node, string key)
        {
            if (node is Dictionary<string, object> dictionary)
            {
                object child;
                return dictionary.TryGetValue(key, out child) ? child : null;
            }
            if (node is List<object> list)
            {
                int index;
                if (int.TryParse(key, NumberStyles.None, CultureInfo.InvariantCulture, out index) && index < list.Count)
                {
                    return list[index];
                }
            }
            return null;
        }

        // Returns the tree with value (an already normalised node, null to remove) placed at
        // path[index..]; emptied objects along the way are removed too.
        public static object Set(object node, string[] path, int index, object value)
        {
            if (index == path.Length)
            {
                return value;
            }
            Dictionary<string, object> children = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> child in Children(node))
            {
                children[child.Key] = child.Value;
            }
            object updated = Set(GetChild(node, path[index]), path, index + 1, value);
            if (updated == null)
            {
                children.Remove(path[index]);
            }
            else
            {
                children[path[index]] = updated;
            }
            if (children.Count == 0)
            {
                return null;
            }
            // A list survives a write only while its keys still run unbroken from "0". Removing
            // index 1 of three items leaves keys 0 and 2 and turns the node into an object, where
            // Firebase would still read those back as an array.
            if (node is List<object>)
            {
                List<object> list = new List<object>();
                object item;
                while (children.TryGetValue(list.Count.ToString(CultureInfo.InvariantCulture), out item))
                {
                    list.Add(item);
                }
                if (list.Count == children.Count)
                {
                    return list;
                }
            }
            return children;
        }

        // A deep copy the caller may change freely; object keys come in key order.
        public static object Copy(object node)
        {
            if (node is List<object> list)
            {
                List<object> listCopy = new List<object>(list.Count);
                foreach (object item in list)
                {
                    listCopy.Add(Copy(item));
                }
                return listCopy;
            }
            if (node is Dictionary<string, object>)
            {
                Dictionary<string, object> copy = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> child in Children(node))
                {
                    copy[child.Key] = Copy(child.Value);
                }
                return copy;
            }
            return node;
        }

        public static bool Same(object a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }
            if (a is Dictionary<string, object> da && b is Dictionary<string, object> db)
            {
                if (da.Count != db.Count)
                {
                    return false;
                }
                foreach (KeyValuePair<string, object> child in da)
                {
                    object other;
                    if (!db.TryGetValue(child.Key, out other) || !Same(child.Value, other))
                    {
                        return false;
                    }
                }
                return true;
            }
            if (a is List<object> la && b is List<object> lb)
            {
                if (la.Count != lb.Count)
                {
                    return false;
                }
                for (int i = 0; i < la.Count; i++)
                {
                    if (!Same(la[i], lb[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return a.Equals(b);
        }

        // The direct children of a node in the service's key order.
        public static List<KeyValuePair<string, object>> Children(object node)
        {
            List<KeyValuePair<string, object>> children = new List<KeyValuePair<string, object>>();
            if (node is Dictionary<string, object> dictionary)
            {
                children.AddRange(dictionary);
                children.Sort((x, y) => CompareKeys(x.Key, y.Key));
            }
            else if (node is List<object> list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    children.Add(new KeyValuePair<string, object>(i.ToString(CultureInfo.InvariantCulture), list[i]));
                }
            }
            return children;
        }

        public static int ChildCount(object node)
        {
            if (node is Dictionary<string, object> dictionary)
            {
                return dictionary.Count;
            }
            return node is List<object> list ? list.Count : 0;
        }

        // Keys that read as 32-bit integers come first, in numeric order; the rest follow in
        // ordinal order.
        public static int CompareKeys(string a, string b)
        {
            int x;
            int y;
            bool aIsInt = AsInt(a, out x);
            bool bIsInt = AsInt(b, out y);
            if (aIsInt && bIsInt)
            {
                return x.CompareTo(y);
            }
            if (aIsInt != bIsInt)
            {
                return aIsInt ? -1 : 1;
            }
            return string.CompareOrdinal(a, b);
        }

        private static bool AsInt(string key, out int value)
        {
            return int.TryParse(key, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value)
                && value.ToString(CultureInfo.InvariantCulture) == key;
        }
    }
}
