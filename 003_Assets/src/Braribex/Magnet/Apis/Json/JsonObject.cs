using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Braribex.Magnet.Apis.Json
{
    /// <summary>A JSON object of key-value pairs, built by chained puts and read with defaults.</summary>
    public class JsonObject
    {
        private readonly JObject _object;

        internal JsonObject(JObject jObject)
        {
            // A null JObject becomes an empty one, so the object is never null.
            _object = jObject ?? new JObject();
        }

        /// <summary>
        /// A null or empty key is ignored and the same object is returned. Putting an existing key
        /// replaces its value.
        /// </summary>
        public JsonObject Put(string key, bool value) { return PutToken(key, new JValue(value)); }
        public JsonObject Put(string key, double value) { return PutToken(key, new JValue(value)); }
        public JsonObject Put(string key, float value) { return PutToken(key, new JValue(value)); }
        public JsonObject Put(string key, int value) { return PutToken(key, new JValue(value)); }
        public JsonObject Put(string key, long value) { return PutToken(key, new JValue(value)); }
        /// <summary>
        /// A null string is stored as an explicit JSON null. HasKey is then true, but ParseString
        /// returns the default.
        /// </summary>
        public JsonObject Put(string key, string value) { return PutToken(key, value == null ? JValue.CreateNull() : new JValue(value)); }

        private JsonObject PutToken(string key, JToken token)
        {
            if (!string.IsNullOrEmpty(key))
            {
                _object[key] = token;
            }
            return this;
        }

        public bool HasKey(string key)
        {
            return !string.IsNullOrEmpty(key) && _object.ContainsKey(key);
        }

        /// <summary>
        /// A new list in the object's property order. Later puts do not change it.
        /// </summary>
        public ICollection<string> AllKeys()
        {
            List<string> keys = new List<string>();
            foreach (var property in _object.Properties())
            {
                keys.Add(property.Name);
            }
            return keys;
        }

        public string ParseString(string key, string defaultValue = null)
        {
            JToken token;
            // A missing key, an empty key and a JSON null all give the default.
            if (string.IsNullOrEmpty(key) || !_object.TryGetValue(key, out token) || token.Type == JTokenType.Null)
            {
                return defaultValue;
            }
            // Non-string values come back as compact JSON text. For example, 3 gives "3", true
            // gives "true", and a nested object gives its JSON.
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public bool ParseBool(string key, bool defaultValue = false)
        {
            // Missing keys reach Util.Convert as null text together with the default.
            return Util.Convert.ToBool(ParseString(key), defaultValue);
        }

        public int ParseInt(string key, int defaultValue = 0)
        {
            return Util.Convert.ToInt32(ParseString(key), defaultValue);
        }

        public long ParseLong(string key, long defaultValue = 0L)
        {
            return Util.Convert.ToInt64(ParseString(key), defaultValue);
        }

        public double ParseDouble(string key, double defaultValue = 0d)
        {
            return Util.Convert.ToDouble(ParseString(key), defaultValue);
        }

        /// <summary>The object as compact JSON.</summary>
        public override string ToString()
        {
            return _object.ToString(Formatting.None);
        }
    }
}
