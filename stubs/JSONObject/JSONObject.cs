// Stand-in for the JSONObject library (a small JSON tree with GetField/AddField), parsed by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject : IEnumerable
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public bool useInt;
    public long i;
    public bool b;

    public float f => (float)n;
    public int Count => list == null ? -1 : list.Count;
    public bool isContainer => type == Type.ARRAY || type == Type.OBJECT;
    public bool IsNumber => type == Type.NUMBER;
    public bool IsNull => type == Type.NULL;
    public bool IsString => type == Type.STRING;
    public bool IsBool => type == Type.BOOL;
    public bool IsArray => type == Type.ARRAY;
    public bool IsObject => type == Type.OBJECT || type == Type.BAKED;

    public static JSONObject nullJO => new JSONObject(Type.NULL);
    public static JSONObject obj => new JSONObject(Type.OBJECT);
    public static JSONObject arr => new JSONObject(Type.ARRAY);

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY) list = new List<JSONObject>();
        else if (t == Type.OBJECT) { list = new List<JSONObject>(); keys = new List<string>(); }
    }

    public JSONObject(bool value) { type = Type.BOOL; b = value; }
    public JSONObject(float value) { type = Type.NUMBER; n = value; i = (long)value; }
    public JSONObject(double value) { type = Type.NUMBER; n = value; i = (long)value; }
    public JSONObject(int value) { type = Type.NUMBER; n = value; i = value; useInt = true; }
    public JSONObject(long value) { type = Type.NUMBER; n = value; i = value; useInt = true; }

    public JSONObject(Dictionary<string, string> dic) : this(Type.OBJECT)
    {
        foreach (var kv in dic) AddField(kv.Key, kv.Value);
    }

    public JSONObject(JSONObject[] objs) : this(Type.ARRAY)
    {
        list.AddRange(objs);
    }

    // The depth limit of the original is not applied: the whole text is parsed.
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        Parse(str, strict);
    }

    public static JSONObject Create() => new JSONObject();
    public static JSONObject Create(Type t) => new JSONObject(t);
    public static JSONObject Create(bool val) => new JSONObject(val);
    public static JSONObject Create(float val) => new JSONObject(val);
    public static JSONObject Create(int val) => new JSONObject(val);
    public static JSONObject Create(long val) => new JSONObject(val);
    public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false) => new JSONObject(val, maxDepth, storeExcessLevels, strict);
    public static JSONObject CreateStringObject(string val) => StringObject(val);
    public static JSONObject StringObject(string val) => new JSONObject { type = Type.STRING, str = val };

    void Parse(string text, bool strict)
    {
        if (string.IsNullOrWhiteSpace(text)) return;
        text = text.Trim();
        if (strict && text[0] != '[' && text[0] != '{') return;
        JToken token;
        try
        {
            using var reader = new JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
            token = JToken.ReadFrom(reader);
        }
        catch (JsonException)
        {
            return;
        }
        CopyFrom(FromToken(token));
    }

    void CopyFrom(JSONObject o)
    {
        type = o.type; list = o.list; keys = o.keys; str = o.str; n = o.n; useInt = o.useInt; i = o.i; b = o.b;
    }

    static JSONObject FromToken(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                {
                    var o = new JSONObject(Type.OBJECT);
                    foreach (var p in ((JObject)token).Properties())
                    {
                        o.keys.Add(p.Name);
                        o.list.Add(FromToken(p.Value));
                    }
                    return o;
                }
            case JTokenType.Array:
                {
                    var a = new JSONObject(Type.ARRAY);
                    foreach (var item in (JArray)token) a.list.Add(FromToken(item));
                    return a;
                }
            case JTokenType.Integer:
                {
                    var v = ((JValue)token).Value;
                    if (v is System.Numerics.BigInteger big) return new JSONObject((double)big);
                    return new JSONObject(Convert.ToInt64(v, CultureInfo.InvariantCulture));
                }
            case JTokenType.Float:
                return new JSONObject(Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture));
            case JTokenType.Boolean:
                return new JSONObject((bool)token);
            case JTokenType.Null:
            case JTokenType.Undefined:
                return new JSONObject(Type.NULL);
            default:
                return StringObject(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture));
        }
    }

    // Building
    public void Add(bool val) => Add(new JSONObject(val));
    public void Add(float val) => Add(new JSONObject(val));
    public void Add(int val) => Add(new JSONObject(val));
    public void Add(long val) => Add(new JSONObject(val));
    public void Add(string val) => Add(StringObject(val));

    public void Add(JSONObject obj)
    {
        if (obj == null) return;
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            if (list == null) list = new List<JSONObject>();
        }
        list.Add(obj);
    }

    public void AddField(string name, bool val) => AddField(name, new JSONObject(val));
    public void AddField(string name, float val) => AddField(name, new JSONObject(val));
    public void AddField(string name, double val) => AddField(name, new JSONObject(val));
    public void AddField(string name, int val) => AddField(name, new JSONObject(val));
    public void AddField(string name, long val) => AddField(name, new JSONObject(val));
    public void AddField(string name, string val) => AddField(name, val == null ? nullJO : StringObject(val));

    public void AddField(string name, JSONObject obj)
    {
        if (obj == null) obj = nullJO;
        if (type != Type.OBJECT)
        {
            if (keys == null) keys = new List<string>();
            if (type == Type.ARRAY)
            {
                for (int k = 0; k < list.Count; k++) keys.Add(k.ToString(CultureInfo.InvariantCulture));
            }
            else if (list == null) list = new List<JSONObject>();
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(obj);
    }

    public void SetField(string name, string val) => SetField(name, val == null ? nullJO : StringObject(val));
    public void SetField(string name, bool val) => SetField(name, new JSONObject(val));
    public void SetField(string name, float val) => SetField(name, new JSONObject(val));
    public void SetField(string name, int val) => SetField(name, new JSONObject(val));
    public void SetField(string name, long val) => SetField(name, new JSONObject(val));

    public void SetField(string name, JSONObject obj)
    {
        if (HasField(name))
        {
            int index = keys.IndexOf(name);
            list[index] = obj ?? nullJO;
        }
        else AddField(name, obj);
    }

    public void RemoveField(string name)
    {
        if (keys == null) return;
        int index = keys.IndexOf(name);
        if (index < 0) return;
        keys.RemoveAt(index);
        list.RemoveAt(index);
    }

    public void Clear()
    {
        type = Type.NULL;
        list?.Clear();
        keys?.Clear();
        str = null; n = 0; i = 0; b = false;
    }

    // Reading
    public bool HasField(string name) => IsObject && keys != null && keys.Contains(name);

    public bool HasFields(string[] names)
    {
        if (!IsObject || keys == null) return false;
        foreach (var name in names) if (!keys.Contains(name)) return false;
        return true;
    }

    // SimpleJSON's names, for code that reads these objects the SimpleJSON way.
    public bool HasKey(string name) => HasField(name);
    public static explicit operator string(JSONObject o) => o == null ? null : o.type == Type.STRING ? o.str : o.type == Type.NULL ? null : o.Print();

    public JSONObject GetField(string name)
    {
        if (IsObject && keys != null)
        {
            int index = keys.IndexOf(name);
            if (index >= 0) return list[index];
        }
        return null;
    }

    JSONObject Field(string name) => GetField(name);

    public bool GetField(out string field, string name, string fallback = null)
    {
        var o = Field(name);
        if (o == null) { field = fallback; return false; }
        field = o.type == Type.STRING ? o.str : o.type == Type.NULL ? null : o.Print();
        return true;
    }

    public bool GetField(out bool field, string name, bool fallback = false)
    {
        var o = Field(name);
        if (o == null) { field = fallback; return false; }
        field = o.type == Type.BOOL ? o.b : o.type == Type.NUMBER ? o.n != 0 : o.type == Type.STRING && bool.TryParse(o.str, out var v) && v;
        return true;
    }

    public bool GetField(out double field, string name, double fallback = 0)
    {
        var o = Field(name);
        if (o == null) { field = fallback; return false; }
        field = o.AsDouble();
        return true;
    }

    public bool GetField(out float field, string name, float fallback = 0)
    {
        var o = Field(name);
        if (o == null) { field = fallback; return false; }
        field = (float)o.AsDouble();
        return true;
    }

    public bool GetField(out int field, string name, int fallback = 0)
    {
        var o = Field(name);
        if (o == null) { field = fallback; return false; }
        field = (int)o.AsLong();
        return true;
    }

    public bool GetField(out long field, string name, long fallback = 0)
    {
        var o = Field(name);
        if (o == null) { field = fallback; return false; }
        field = o.AsLong();
        return true;
    }

    public bool GetField(out uint field, string name, uint fallback = 0)
    {
        var o = Field(name);
        if (o == null) { field = fallback; return false; }
        field = (uint)o.AsLong();
        return true;
    }

    double AsDouble()
    {
        if (type == Type.NUMBER) return useInt ? i : n;
        if (type == Type.BOOL) return b ? 1 : 0;
        if (type == Type.STRING && double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
        return 0;
    }

    long AsLong()
    {
        if (type == Type.NUMBER) return useInt ? i : (long)n;
        if (type == Type.BOOL) return b ? 1 : 0;
        if (type == Type.STRING)
        {
            if (long.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return l;
            if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return (long)d;
        }
        return 0;
    }

    public JSONObject this[int index]
    {
        get => list != null && index >= 0 && index < list.Count ? list[index] : null;
        set { if (list != null && index >= 0 && index < list.Count) list[index] = value; }
    }

    public JSONObject this[string index]
    {
        get => GetField(index);
        set => SetField(index, value);
    }

    public Dictionary<string, string> ToDictionary()
    {
        if (type != Type.OBJECT) return null;
        var result = new Dictionary<string, string>();
        for (int k = 0; k < list.Count; k++)
        {
            var val = list[k];
            switch (val.type)
            {
                case Type.STRING: result[keys[k]] = val.str; break;
                case Type.NUMBER: result[keys[k]] = val.useInt ? val.i.ToString(CultureInfo.InvariantCulture) : val.n.ToString(CultureInfo.InvariantCulture); break;
                case Type.BOOL: result[keys[k]] = val.b ? "true" : "false"; break;
            }
        }
        return result;
    }

    // Writing
    public string Print(bool pretty = false)
    {
        var sb = new StringBuilder();
        using (var sw = new System.IO.StringWriter(sb, CultureInfo.InvariantCulture))
        using (var writer = new JsonTextWriter(sw) { Formatting = pretty ? Formatting.Indented : Formatting.None })
        {
            Write(writer);
        }
        return sb.ToString();
    }

    void Write(JsonWriter w)
    {
        switch (type)
        {
            case Type.OBJECT:
                w.WriteStartObject();
                if (list != null)
                    for (int k = 0; k < list.Count; k++) { w.WritePropertyName(keys[k]); (list[k] ?? nullJO).Write(w); }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                if (list != null) foreach (var item in list) (item ?? nullJO).Write(w);
                w.WriteEndArray();
                break;
            case Type.STRING: w.WriteValue(str); break;
            case Type.NUMBER:
                if (useInt) w.WriteValue(i);
                else if (n == Math.Floor(n) && Math.Abs(n) < 1e15) w.WriteRawValue(((long)n).ToString(CultureInfo.InvariantCulture));
                else w.WriteValue(n);
                break;
            case Type.BOOL: w.WriteValue(b); break;
            case Type.BAKED: w.WriteRawValue(str); break;
            default: w.WriteNull(); break;
        }
    }

    public override string ToString() => Print();
    public string ToString(bool pretty) => Print(pretty);

    public IEnumerator GetEnumerator() => (list ?? new List<JSONObject>()).GetEnumerator();
}

namespace VRAvatar.JsonObject
{
    // The same library as the VRAvatar library bundles it.
    public class JSONObject : global::JSONObject
    {
        public JSONObject() { }
        public JSONObject(Type t) : base(t) { }
        public JSONObject(bool value) : base(value) { }
        public JSONObject(float value) : base(value) { }
        public JSONObject(int value) : base(value) { }
        public JSONObject(long value) : base(value) { }
        public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false) : base(str, maxDepth, storeExcessLevels, strict) { }
    }
}
