// Stand-in for the Boomlagoon.JSON library (outside code that can't be had here).
// Only the members the engine and the view call; parsing and writing hand on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }

    public class JSONValue
    {
        public JSONValueType Type { get; private set; }
        public string Str { get; set; }
        public double Number { get; set; }
        public JSONObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set; }

        public JSONValue(JSONValueType type) { Type = type; }
        public JSONValue(string str) { Type = str == null ? JSONValueType.Null : JSONValueType.String; Str = str; }
        public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
        public JSONValue(JSONObject obj) { Type = obj == null ? JSONValueType.Null : JSONValueType.Object; Obj = obj; }
        public JSONValue(JSONArray array) { Type = array == null ? JSONValueType.Null : JSONValueType.Array; Array = array; }
        public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

        public static implicit operator JSONValue(string str) { return new JSONValue(str); }
        public static implicit operator JSONValue(double number) { return new JSONValue(number); }
        public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
        public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }
        public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }

        internal static JSONValue FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return new JSONValue(e.GetString());
                case JsonValueKind.Number: return new JSONValue(e.GetDouble());
                case JsonValueKind.True: return new JSONValue(true);
                case JsonValueKind.False: return new JSONValue(false);
                case JsonValueKind.Object: return new JSONValue(JSONObject.FromElement(e));
                case JsonValueKind.Array: return new JSONValue(JSONArray.FromElement(e));
                default: return new JSONValue(JSONValueType.Null);
            }
        }

        internal void Write(Utf8JsonWriter w)
        {
            switch (Type)
            {
                case JSONValueType.String: w.WriteStringValue(Str); break;
                case JSONValueType.Number: w.WriteNumberValue(Number); break;
                case JSONValueType.Boolean: w.WriteBooleanValue(Boolean); break;
                case JSONValueType.Object: Obj.Write(w); break;
                case JSONValueType.Array: Array.Write(w); break;
                default: w.WriteNullValue(); break;
            }
        }

        public override string ToString()
        {
            return JSONObject.WriteToString(Write);
        }
    }

    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> values = new List<JSONValue>();

        public void Add(JSONValue value) { values.Add(value); }
        public JSONValue this[int index] { get { return values[index]; } set { values[index] = value; } }
        public int Length { get { return values.Count; } }

        /// <summary>Returns null when the text is not a JSON array.</summary>
        public static JSONArray Parse(string jsonString)
        {
            try
            {
                using (var doc = JsonDocument.Parse(jsonString))
                {
                    return doc.RootElement.ValueKind == JsonValueKind.Array ? FromElement(doc.RootElement) : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static JSONArray FromElement(JsonElement e)
        {
            var array = new JSONArray();
            foreach (var item in e.EnumerateArray())
            {
                array.Add(JSONValue.FromElement(item));
            }
            return array;
        }

        internal void Write(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (var v in values)
            {
                v.Write(w);
            }
            w.WriteEndArray();
        }

        public IEnumerator<JSONValue> GetEnumerator() { return values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public override string ToString() { return JSONObject.WriteToString(Write); }
    }

    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        public void Add(string key, JSONValue value) { values[key] = value; }
        public bool ContainsKey(string key) { return values.ContainsKey(key); }
        public JSONValue this[string key]
        {
            get { JSONValue v; return values.TryGetValue(key, out v) ? v : null; }
            set { values[key] = value; }
        }

        public JSONValue GetValue(string key) { return this[key]; }
        public string GetString(string key) { var v = this[key]; return v == null ? string.Empty : v.Str; }
        public double GetNumber(string key) { var v = this[key]; return v == null ? double.NaN : v.Number; }
        public bool GetBoolean(string key) { var v = this[key]; return v != null && v.Boolean; }
        public JSONObject GetObject(string key) { var v = this[key]; return v == null ? null : v.Obj; }
        public JSONArray GetArray(string key) { var v = this[key]; return v == null ? null : v.Array; }

        /// <summary>Returns null when the text is not a JSON object.</summary>
        public static JSONObject Parse(string jsonString)
        {
            try
            {
                using (var doc = JsonDocument.Parse(jsonString))
                {
                    return doc.RootElement.ValueKind == JsonValueKind.Object ? FromElement(doc.RootElement) : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static JSONObject FromElement(JsonElement e)
        {
            var obj = new JSONObject();
            foreach (var p in e.EnumerateObject())
            {
                obj.Add(p.Name, JSONValue.FromElement(p.Value));
            }
            return obj;
        }

        internal void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (var kv in values)
            {
                w.WritePropertyName(kv.Key);
                kv.Value.Write(w);
            }
            w.WriteEndObject();
        }

        internal static string WriteToString(Action<Utf8JsonWriter> write)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream))
                {
                    write(w);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public override string ToString() { return WriteToString(Write); }
    }
}
