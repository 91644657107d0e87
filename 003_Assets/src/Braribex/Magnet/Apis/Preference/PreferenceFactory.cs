using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Braribex.Magnet.Apis.Preference
{
    /// <summary>Loads the saved preferences of a label (one file a label in the user's local app data).</summary>
    public class PreferenceFactory
    {
        private static readonly PreferenceFactory Instance = new PreferenceFactory();

        public static PreferenceFactory GetInstance()
        {
            return Instance;
        }

        public Preferences LoadPreferences(string label)
        {
            string filePath = GetFilePath(label);
            Dictionary<string, string> values = null;
            // A missing file, an unreadable file or bad JSON all give empty preferences. Errors
            // are only logged.
            try
            {
                if (File.Exists(filePath))
                {
                    values = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(filePath));
                }
            }
            catch (Exception e)
            {
                Log.Logger.GetInstance(typeof(PreferenceFactory)).Error(e.Message, "LoadPreferences");
            }
            // The path is kept even after a failed read, so a later Commit overwrites that file.
            return new Preferences(filePath, values);
        }

        private static string GetFilePath(string label)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(root))
            {
                // Used when the system has no local app data folder.
                root = Path.GetTempPath();
            }
            // For example, label "app" gives .../Braribex/Magnet/Preferences/app.json. A null or
            // empty label uses default.json.
            return Path.Combine(root, "Braribex", "Magnet", "Preferences", (string.IsNullOrEmpty(label) ? "default" : label) + ".json");
        }
    }
}
