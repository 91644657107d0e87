using System;
using System.Collections.Generic;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    ///     Identifier for describing the user's event.
    /// </summary>
    public class UserEventInfo
    {
        /// <summary>
        ///     Gets or sets the category of the event.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        ///     Gets or sets the ID of a client.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        ///     Gets or sets the version of a client.
        /// </summary>
        public string ClientVersion { get; set; }

        /// <summary>
        ///     Gets a custom properties, including custom value type and custom value.
        /// </summary>
        public Dictionary<string, KeyValuePair<UserEventPropertyType, string>> Properties { get; set; } =
            new Dictionary<string, KeyValuePair<UserEventPropertyType, string>>();

        /// <summary>
        ///     Set the category of the user event.
        /// </summary>
        /// <param name="category">Your new category.</param>
        /// <returns>A <see cref="UserEventInfo"/>.</returns>
        public UserEventInfo SetCategory(string category)
        {
            Category = category;
            return this;
        }

        /// <summary>
        /// Sets both values in one chained call; nulls are stored as given.
        /// </summary>
        public UserEventInfo SetClient(string clientId, string clientVersion)
        {
            ClientId = clientId;
            ClientVersion = clientVersion;
            return this;
        }

        /// <summary>
        ///     This method inserts (or replaces) a bool with the given key.
        /// </summary>
        /// <param name="key">The key of the custom property. It does not override the default properties.</param>
        /// <param name="value">The value of the custom property.</param>
        /// <returns>A <see cref="UserEventInfo"/>.</returns>
        public UserEventInfo Put(string key, bool value)
        {
            // A null, empty or whitespace key is silently ignored. The instance is still returned,
            // so chained calls continue.
            if (string.IsNullOrWhiteSpace(key)) return this;
            // Properties has a public setter and may have been set to null, so it is recreated
            // before writing.
            if (Properties == null) Properties = new Dictionary<string, KeyValuePair<UserEventPropertyType, string>>();
            // The indexer replaces any existing entry for the key, even one stored with another
            // type. Booleans are stored as "True" or "False".
            Properties[key] = new KeyValuePair<UserEventPropertyType, string>(UserEventPropertyType.Bool,
                value.ToString() ?? "");
            return this;
        }

        /// <summary>
        ///     This method inserts (or replaces) a double with the given key.
        /// </summary>
        /// <param name="key">The key of the custom property. It does not override the default properties.</param>
        /// <param name="value">The value of the custom property.</param>
        /// <returns>A <see cref="UserEventInfo"/>.</returns>
        public UserEventInfo Put(string key, double value)
        {
            if (string.IsNullOrWhiteSpace(key)) return this;
            if (Properties == null) Properties = new Dictionary<string, KeyValuePair<UserEventPropertyType, string>>();
            // Double.ToString uses the current culture. For example, 1.5 is stored as "1,5" under
            // a culture with a comma decimal separator.
            Properties[key] = new KeyValuePair<UserEventPropertyType, string>(UserEventPropertyType.Double,
                value.ToString() ?? "");
            return this;
        }

        /// <summary>
        ///     This method inserts (or replaces) a float with the given key.
        /// </summary>
        /// <param name="key">The key of the custom property. It does not override the default properties.</param>
        /// <param name="value">The value of the custom property.</param>
        /// <returns>A <see cref="UserEventInfo"/>.</returns>
        public UserEventInfo Put(string key, float value)
        {
            if (string.IsNullOrWhiteSpace(key)) return this;
            if (Properties == null) Properties = new Dictionary<string, KeyValuePair<UserEventPropertyType, string>>();
            // Float.ToString also follows the current culture, as in the double overload.
            Properties[key] = new KeyValuePair<UserEventPropertyType, string>(UserEventPropertyType.Float,
                value.ToString() ?? "");
            return this;
        }

        /// <summary>
        ///     This method inserts (or replaces) an integer value with the given key.
        /// </summary>
        /// <param name="key">The key of the custom property. It does not override the default properties.</param>
        /// <param name="value">The value of the custom property.</param>
        /// <returns>A <see cref="UserEventInfo"/>.</returns>
        public UserEventInfo Put(string key, int value)
        {
            if (string.IsNullOrWhiteSpace(key)) return this;
            if (Properties == null) Properties = new Dictionary<string, KeyValuePair<UserEventPropertyType, string>>();
            // Stored as decimal text, e.g. 42 becomes "42". The type tag keeps it distinct from a
            // long with the same text.
            Properties[key] = new KeyValuePair<UserEventPropertyType, string>(UserEventPropertyType.Integer,
                value.ToString() ?? "");
            return this;
        }

        /// <summary>
        ///     This method inserts (or replaces) a long with the given key.
        /// </summary>
        /// <param name="key">The key of the custom property. It does not override the default properties.</param>
        /// <param name="value">The value of the custom property.</param>
        /// <returns>A <see cref="UserEventInfo"/>.</returns>
        public UserEventInfo Put(string key, long value)
        {
            if (string.IsNullOrWhiteSpace(key)) return this;
            if (Properties == null) Properties = new Dictionary<string, KeyValuePair<UserEventPropertyType, string>>();
            Properties[key] = new KeyValuePair<UserEventPropertyType, string>(UserEventPropertyType.Long,
                value.ToString() ?? "");
            return this;
        }

        /// <summary>
        ///     This method inserts (or replaces) a string with the given key.
        /// </summary>
        /// <param name="key">The key of the custom property. It does not override the default properties.</param>
        /// <param name="value">The value of the custom property.</param>
        /// <returns>A <see cref="UserEventInfo"/>.</returns>
        public UserEventInfo Put(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key)) return this;
            if (Properties == null) Properties = new Dictionary<string, KeyValuePair<UserEventPropertyType, string>>();
            // A null value is stored as an empty string, so the key is still added.
            Properties[key] = new KeyValuePair<UserEventPropertyType, string>(UserEventPropertyType.String,
                value ?? "");
            return this;
        }
    }
}
