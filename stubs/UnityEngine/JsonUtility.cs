// Stand-in for Unity's UnityEngine.JsonUtility on Newtonsoft.Json, with Unity's serializer rules:
// public and [SerializeField] fields (no properties), nested [Serializable] types, lists and arrays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MaxDepth = 64,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsArray || obj is IList || t.IsEnum) return "{}";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (type.IsPrimitive || type == typeof(string) || type.IsArray || typeof(IList).IsAssignableFrom(type))
                throw new ArgumentException("JSON must represent an object type.");
            try { return FillNulls(JsonConvert.DeserializeObject(json, type, s_Settings), 0); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // Unity's serializer holds no null for nested serializable classes, arrays or lists: it gives them empty values.
        static object FillNulls(object obj, int depth)
        {
            if (obj == null || depth > 7 || obj is Object) return obj;
            var contract = s_Settings.ContractResolver.ResolveContract(obj.GetType()) as JsonObjectContract;
            if (contract == null) return obj;
            foreach (var p in contract.Properties)
            {
                if (!(p.ValueProvider is DefaultingValueProvider provider)) continue;
                var f = provider.Field;
                var t = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsValueType)
                {
                    v = provider.GetValue(obj);
                    if (v != null) f.SetValue(obj, v);
                }
                if (v is IList items) { foreach (var item in items) FillNulls(item, depth + 1); }
                else if (v != null && !t.IsPrimitive && t != typeof(string) && !t.IsEnum) FillNulls(v, depth + 1);
            }
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            try { JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings); FillNulls(objectToOverwrite, 0); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.IsGenericType && !t.IsValueType) return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(IEnumerable).IsAssignableFrom(t);
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            if (t.IsAbstract || t.IsInterface) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(IEnumerable).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
        }
        static bool IsElementType(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);

        static readonly ObjectReferenceConverter s_RefConverter = new ObjectReferenceConverter();

        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                var chain = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                var names = new HashSet<string>();
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) && !f.IsDefined(typeof(SerializeReference), true)) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        if (!names.Add(f.Name)) continue;
                        list.Add(f);
                    }
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                var f = (FieldInfo)member;
                p.PropertyName = f.Name;
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                p.ValueProvider = new DefaultingValueProvider(f);
                var ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft)) p.Converter = s_RefConverter;
                else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()) || ft.IsGenericType && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0])) p.ItemConverter = s_RefConverter;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.MemberSerialization = MemberSerialization.Fields;
                return c;
            }
        }

        // Unity writes "" for null strings, [] for null lists and a default instance for null nested classes.
        sealed class DefaultingValueProvider : IValueProvider
        {
            readonly FieldInfo m_Field;
            public DefaultingValueProvider(FieldInfo f) { m_Field = f; }
            public FieldInfo Field => m_Field;
            public void SetValue(object target, object value) => m_Field.SetValue(target, value);
            public object GetValue(object target)
            {
                var v = m_Field.GetValue(target);
                if (v != null) return v;
                var t = m_Field.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (t.IsValueType) return v;
                if (typeof(Object).IsAssignableFrom(t)) return null;
                try { return Activator.CreateInstance(t, true); } catch { return null; }
            }
        }

        // Object references are written as Unity writes them ({"instanceID":n}) and not read back.
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject(); writer.WritePropertyName("instanceID"); writer.WriteValue(value is Object o && Object.IsAlive(o) ? o.GetInstanceID() : 0); writer.WriteEndObject();
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                Newtonsoft.Json.Linq.JToken.ReadFrom(reader);
                return existingValue;
            }
        }
    }
}
