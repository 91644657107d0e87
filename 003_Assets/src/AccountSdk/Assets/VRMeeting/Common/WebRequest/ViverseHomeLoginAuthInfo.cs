using System;
using System.IO;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The sign-in web page's OAuth client (id, secret, scopes) and the chosen login url option.
    /// The client is read from the setting file ViverseHomeLoginAuthInfo.json (persistent data folder, else
    /// StreamingAssets); nothing secret is kept in the code.
    /// </summary>
    public static class ViverseHomeLoginAuthInfo
    {
        public const string SETTING_FILENAME = "ViverseHomeLoginAuthInfo.json";

        [Serializable]
        private class Settings
        {
            public string accountClientId = string.Empty;
            public string accountClientSecret = string.Empty;
            public string[] scopes = new string[0];
        }

        private static Settings settings;
        private static eAccountLoginUrlOption loginOption = eAccountLoginUrlOption.RemberList;

        private static Settings Current
        {
            get
            {
                if (settings == null)
                {
                    settings = Load();
                }
                return settings;
            }
        }

        public static string AccountClientId { get { return Current.accountClientId; } }

        public static string AccountClientSecret { get { return Current.accountClientSecret; } }

        public static eAccountLoginUrlOption LoginOption { get { return loginOption; } }

        public static string[] GetScopeArray()
        {
            return (string[])Current.scopes.Clone();
        }

        /// <summary> The login url option from the server location config (eAccountLoginUrlOption values). </summary>
        public static void SetLoginOption(int option)
        {
            if (Enum.IsDefined(typeof(eAccountLoginUrlOption), option))
            {
                loginOption = (eAccountLoginUrlOption)option;
            }
            else
            {
                Debug.LogWarningFormat("[ViverseHomeLoginAuthInfo:SetLoginOption] unknown option {0}", option);
            }
        }

        /// <summary> Forgets the client read so far; the next use reads the setting file again. </summary>
        public static void ResetClientSecret()
        {
            settings = null;
        }

        private static Settings Load()
        {
            string[] folders = new string[] { Application.persistentDataPath, Application.streamingAssetsPath };
            for (int i = 0; i < folders.Length; i++)
            {
                if (string.IsNullOrEmpty(folders[i]))
                {
                    continue;
                }

                string path = Path.Combine(folders[i], SETTING_FILENAME);
                try
                {
                    if (File.Exists(path))
                    {
                        Settings loaded = JsonUtility.FromJson<Settings>(File.ReadAllText(path));
                        if (loaded != null)
                        {
                            if (loaded.scopes == null)
                            {
                                loaded.scopes = new string[0];
                            }
                            return loaded;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarningFormat("[ViverseHomeLoginAuthInfo:Load] {0}: {1}", path, ex.Message);
                }
            }
            return new Settings();
        }
    }
}
