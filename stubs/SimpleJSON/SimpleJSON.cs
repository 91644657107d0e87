// Stand-in for SimpleJSON (JSONNode, JSONObject, JSONArray ...) as the VRAvatar library bundles it, parsed by Newtonsoft.Json.
// The VRAvatar library's JSON.Parse is the project's own (007_Scripts/src/VRAvatar/SimpleJSON/SimpleJSON.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    // The files that import this namespace use none of its types.
    internal static class Placeholder { }
}

namespace Bunny83.SimpleJSON
{
    // The files that import this namespace take JSON and JSONNode from VRAvatar.SimpleJSON.
    internal static class Placeholder { }
}

namespace VRAvatar.SimpleJSON
{
    public enum JSONNodeType { Array = 1, Object = 2, String = 3, Number = 4, NullValue = 5, Boolean = 6, None = 7 }

    public abstract class JSONNode : IEnumerable<JSONNode>
    {
        public abstract JSONNodeType Tag { get; }

        public virtual JSONNode this[int aIndex] { get => null; set { } }
        public virtual JSONNode this[string aKey] { get => null; set { } }
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;

        public virtual bool IsNumber => false;
        public virtual bool IsString => false;
        public virtual bool IsBoolean => false;
        public virtual bool IsNull => false;
        public virtual bool IsArray => false;
        public virtual bool IsObject => false;

        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) => Add("", aItem);
        public virtual JSONNode Remove(string aKey) => null;
        public virtual bool HasKey(string aKey) => false;
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public virtual double AsDouble
        {
            get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0.0;
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }
        public virtual int AsInt { get => (int)AsDouble; set => AsDouble = value; }
        public virtual long AsLong { get => long.TryParse(Value, out var v) ? v : (long)AsDouble; set => Value = value.ToString(CultureInfo.InvariantCulture); }
        public virtual float AsFloat { get => (float)AsDouble; set => AsDouble = value; }
        public virtual bool AsBool
        {
            get => bool.TryParse(Value, out var v) ? v : !string.IsNullOrEmpty(Value);
            set => Value = value ? "true" : "false";
        }
        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONObject AsObject => this as JSONObject;

        public IEnumerator<JSONNode> GetEnumerator() => Children.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => ToJson(Formatting.None);
        /// <summary>
        /// Any aIndent above zero gives Newtonsoft's fixed indentation. SimpleJSON indents by
        /// aIndent spaces per level.
        /// </summary>
        public virtual string ToString(int aIndent) => ToJson(aIndent > 0 ? Formatting.Indented : Formatting.None);

        string ToJson(Formatting formatting) => ToToken().ToString(formatting);
        internal abstract JToken ToToken();

        public static JSONNode Parse(string aJSON)
        {
            using var reader = new JsonTextReader(new System.IO.StringReader(aJSON ?? "")) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
            return FromToken(JToken.ReadFrom(reader));
        }

        internal static JSONNode FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    {
                        var o = new JSONObject();
                        foreach (var p in ((JObject)token).Properties()) o.Add(p.Name, FromToken(p.Value));
                        return o;
                    }
                case JTokenType.Array:
                    {
                        var a = new JSONArray();
                        foreach (var item in (JArray)token) a.Add(FromToken(item));
                        return a;
                    }
                case JTokenType.Integer:
                case JTokenType.Float:
                    return new JSONNumber(Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture));
                case JTokenType.Boolean:
                    return new JSONBool((bool)token);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return new JSONNull();
                default:
                    return new JSONString(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// These conversions have no == operator behind them. So the JSONLazyCreator for a missing
        /// key is an ordinary object: node["x"] == null is false here, and converting it to string
        /// gives "". In SimpleJSON, a lazy creator compares equal to null and converts to a null
        /// string.
        /// </summary>
        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONString(s);
        public static implicit operator string(JSONNode d) => d?.Value;
        public static implicit operator JSONNode(double n) => new JSONNumber(n);
        public static implicit operator double(JSONNode d) => d == null ? 0 : d.AsDouble;
        public static implicit operator JSONNode(int n) => new JSONNumber(n);
        public static implicit operator int(JSONNode d) => d == null ? 0 : d.AsInt;
        public static implicit operator JSONNode(bool b) => new JSONBool(b);
        public static implicit operator bool(JSONNode d) => d != null && d.AsBool;
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();
        public override JSONNodeType Tag => JSONNodeType.Array;
        public override bool IsArray => true;
        public override int Count => m_List.Count;

        public override JSONNode this[int aIndex]
        {
            get => aIndex < 0 || aIndex >= m_List.Count ? new JSONLazyCreator(this) : m_List[aIndex];
            set
            {
                if (value == null) value = new JSONNull();
                if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
                else m_List[aIndex] = value;
            }
        }
        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this); set => Add(value); }

        public override void Add(string aKey, JSONNode aItem) => m_List.Add(aItem ?? new JSONNull());
        public override IEnumerable<JSONNode> Children => m_List;
        internal override JToken ToToken() => new JArray(m_List.Select(x => x.ToToken()));
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> m_Dict = new List<KeyValuePair<string, JSONNode>>();
        public override JSONNodeType Tag => JSONNodeType.Object;
        public override bool IsObject => true;
        public override int Count => m_Dict.Count;

        int IndexOf(string key) => m_Dict.FindIndex(kv => kv.Key == key);

        public override JSONNode this[string aKey]
        {
            get { int idx = IndexOf(aKey); return idx >= 0 ? m_Dict[idx].Value : new JSONLazyCreator(this, aKey); }
            set => Add(aKey, value);
        }
        public override JSONNode this[int aIndex]
        {
            get => aIndex < 0 || aIndex >= m_Dict.Count ? null : m_Dict[aIndex].Value;
            set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict[aIndex] = new KeyValuePair<string, JSONNode>(m_Dict[aIndex].Key, value ?? new JSONNull()); }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            aItem ??= new JSONNull();
            if (aKey == null) aKey = Guid.NewGuid().ToString();
            int idx = IndexOf(aKey);
            if (idx >= 0) m_Dict[idx] = new KeyValuePair<string, JSONNode>(aKey, aItem);
            else m_Dict.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
        }

        public override JSONNode Remove(string aKey)
        {
            int idx = IndexOf(aKey);
            if (idx < 0) return null;
            var node = m_Dict[idx].Value;
            m_Dict.RemoveAt(idx);
            return node;
        }

        public override bool HasKey(string aKey) => IndexOf(aKey) >= 0;

        // Code built as one assembly sees the JSONObject library's class under this name: it gets a copy of the tree.
        public static implicit operator global::JSONObject(JSONObject node) => node == null ? null : new global::JSONObject(node.ToString());
        public IEnumerable<string> Keys => m_Dict.Select(kv => kv.Key);
        public override IEnumerable<JSONNode> Children => m_Dict.Select(kv => kv.Value);

        internal override JToken ToToken()
        {
            var o = new JObject();
            foreach (var kv in m_Dict) o[kv.Key] = kv.Value.ToToken();
            return o;
        }
    }

    public class JSONString : JSONNode
    {
        string m_Data;
        public JSONString(string aData) { m_Data = aData; }
        public override JSONNodeType Tag => JSONNodeType.String;
        public override bool IsString => true;
        public override string Value { get => m_Data; set => m_Data = value; }
        internal override JToken ToToken() => new JValue(m_Data);
    }

    public class JSONNumber : JSONNode
    {
        double m_Data;
        public JSONNumber(double aData) { m_Data = aData; }
        public override JSONNodeType Tag => JSONNodeType.Number;
        public override bool IsNumber => true;
        public override string Value
        {
            get => m_Data.ToString("R", CultureInfo.InvariantCulture);
            set { if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) m_Data = v; }
        }
        public override double AsDouble { get => m_Data; set => m_Data = value; }
        public override long AsLong { get => (long)m_Data; set => m_Data = value; }
        internal override JToken ToToken() => m_Data == Math.Floor(m_Data) && Math.Abs(m_Data) < 1e15 ? new JValue((long)m_Data) : new JValue(m_Data);
    }

    public class JSONBool : JSONNode
    {
        bool m_Data;
        public JSONBool(bool aData) { m_Data = aData; }
        public override JSONNodeType Tag => JSONNodeType.Boolean;
        public override bool IsBoolean => true;
        public override string Value { get => m_Data ? "true" : "false"; set { if (bool.TryParse(value, out var v)) m_Data = v; } }
        public override bool AsBool { get => m_Data; set => m_Data = value; }
        internal override JToken ToToken() => new JValue(m_Data);
    }

    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag => JSONNodeType.NullValue;
        public override bool IsNull => true;
        public override string Value { get => "null"; set { } }
        public override bool AsBool { get => false; set { } }
        internal override JToken ToToken() => JValue.CreateNull();
    }

    // What a missing key or index gives: reading it yields empty values; writing to it adds it to its parent.
    internal class JSONLazyCreator : JSONNode
    {
        readonly JSONNode m_Node;
        readonly string m_Key;
        public JSONLazyCreator(JSONNode aNode, string aKey = null) { m_Node = aNode; m_Key = aKey; }
        public override JSONNodeType Tag => JSONNodeType.None;
        public override string Value { get => ""; set => m_Node.Add(m_Key, new JSONString(value)); }
        public override JSONNode this[int aIndex] { get => new JSONLazyCreator(this); set { var a = new JSONArray(); a.Add(value); m_Node.Add(m_Key, a); } }
        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set { var o = new JSONObject(); o.Add(aKey, value); m_Node.Add(m_Key, o); } }
        public override JSONArray AsArray { get { var a = new JSONArray(); m_Node.Add(m_Key, a); return a; } }
        public override JSONObject AsObject { get { var o = new JSONObject(); m_Node.Add(m_Key, o); return o; } }
        internal override JToken ToToken() => JValue.CreateNull();
    }
}
