using Newtonsoft.Json.Linq;

namespace Braribex.Magnet.Apis.Json
{
    /// <summary>Creates and parses JsonObjects.</summary>
    public class JsonFactory
    {
        /// <summary>
        /// Stateless, so one shared instance serves every caller.
        /// </summary>
        private static readonly JsonFactory Instance = new JsonFactory();

        public static JsonFactory GetInstance()
        {
            return Instance;
        }

        public JsonObject CreateJsonObject()
        {
            return new JsonObject(new JObject());
        }

        /// <summary>Parses a JSON object text; an empty object when the text is empty.</summary>
        public JsonObject GetJsonObject(string jsonString)
        {
            // Null, empty or whitespace text gives an empty object instead of a parse error.
            if (string.IsNullOrWhiteSpace(jsonString))
            {
                return CreateJsonObject();
            }
            // Malformed text, or a top level that is not an object, throws from JObject.Parse and
            // is not caught here.
            return new JsonObject(JObject.Parse(jsonString));
        }
    }
}
