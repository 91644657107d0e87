using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Braribex.Magnet.Apis.Preference
{
    /// <summary>
    /// Saved key-value settings of one label: puts are kept in memory until Commit writes them to the label's file.
    /// </summary>
    public class Preferences
    {
        private readonly string _filePath;
        private readonly Dictionary<string, string> _values;
        /// <summary>
        /// Guards _values. Commit takes it only to serialize and writes the file outside it.
        /// </summary>
        private readonly object _lock = new object();

        internal Preferences(string filePath, Dictionary<string, string> values)
        {
            _filePath = filePath;
            _values = values ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Values are kept as invariant text, so a file reads the same under any locale. Bools are
        /// stored as "true" or "false".
        /// </summary>
        public Preferences Put(string key, bool value) { return PutString(key, value ? "true" : "false"); }
        public Preferences Put(string key, int value) { return PutString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public Preferences Put(string key, long value) { return PutString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        /// <summary>
        /// The "R" format round-trips the double exactly; 0.1 is stored as "0.1".
        /// </summary>
        public Preferences Put(string key, double value) { return PutString(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public Preferences Put(string key, string value) { return PutString(key, value); }

        private Preferences PutString(string key, string value)
        {
            if (!string.IsNullOrEmpty(key))
            {
                lock (_lock)
                {
                    // A null value is stored and saved as JSON null. ParseString treats it as
                    // absent and returns the default.
                    _values[key] = value;
                }
            }
            return this;
        }

        public string ParseString(string key, string defaultValue = null)
        {
            lock (_lock)
            {
                string value;
                // A null key, an unknown key and a null value all give the default.
                return key != null && _values.TryGetValue(key, out value) && value != null ? value : defaultValue;
            }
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

        /// <summary>Writes the values to the label's file.</summary>
        public bool Commit()
        {
            try
            {
                string json;
                lock (_lock)
                {
                    // Serializing under the lock gives a consistent snapshot without blocking puts
                    // during file IO. Two concurrent commits may write in either order.
                    json = JsonConvert.SerializeObject(_values);
                }
                string directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory))
                {
                    // Creates the folder on the first commit; existing folders are left as they
                    // are.
                    Directory.CreateDirectory(directory);
                }
                // The whole file is replaced. On failure the in-memory values stay and Commit
                // returns false.
                File.WriteAllText(_filePath, json);
                return true;
            }
            catch (Exception e)
            {
                Log.Logger.GetInstance(typeof(Preferences)).Error(e.Message, "Commit");
                return false;
            }
        }
    }
}
