using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Reads enums written as names or numbers; a value this version doesn't know becomes the given default instead of failing
    /// </summary>
    public class AvatarStringEnumConverter : StringEnumConverter
    {
        /// <summary>
        /// Returned as is for unreadable values, so it must be a value of the enum type being read.
        /// </summary>
        private readonly object defaultValue;

        public AvatarStringEnumConverter(object defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                // Only JsonSerializationException is caught: an unknown name or number gives
                // defaultValue, while other reader errors still throw.
                return defaultValue;
            }
        }
    }
}
