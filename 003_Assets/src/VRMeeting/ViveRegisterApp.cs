using System;
using System.IO;
using UnityEngine;

namespace VRMeeting
{
    // The app's registration for the account services: app id and secret, account client ids, user API domains,
    // the app type header and the names of the local account files. All are read from the setting file
    // ViveRegisterApp.json (in the persistent data folder, or else in StreamingAssets); none are kept in the code
    // but the app type header's name, which every request sends.
    public static class ViveRegisterApp
    {
        public const string SETTING_FILENAME = "ViveRegisterApp.json";

        /// <summary>
        /// Field names must match the JSON keys. Keys missing from the file keep the defaults given
        /// here.
        /// </summary>
        [Serializable]
        private class Settings
        {
            public string appType = string.Empty;
            public string appTypeHeaderKey = "X-Vsync-App-Type";
            public string tellemexAppId = string.Empty;
            public string tellemexAppSecret = string.Empty;
            public bool useProfileApi = false;
            public string prdAccountClientId = string.Empty;
            public string stgAccountClientId = string.Empty;
            public string userApiDomain = string.Empty;
            public string prdUserApiDomain = string.Empty;
            public string stgUserApiDomain = string.Empty;
            public string devUserApiDomain = string.Empty;
            public string prdCnUserApiDomain = string.Empty;
            public string stgCnUserApiDomain = string.Empty;
            public string vrHomePackageName = string.Empty;
            public string appDataFolderName = "VRMeeting";
            public string pidSyncFile = "SyncPid";
            public string pidSyncEncFile = "SyncPidEnc";
            public string pidSyncFileCn = "SyncPidCN";
            public string pidSyncEncFileCn = "SyncPidEncCN";
            public string pidTellemexFile = "TellemexPid";
            public string pidTellemexEncFile = "TellemexPidEnc";
        }

        private static Settings settings;

        /// <summary>
        /// Loaded on first access and kept until Reload.
        /// </summary>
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

        public static string Type { get { return Current.appType; } }
        public static string HEADER_AppTypeKey { get { return Current.appTypeHeaderKey; } }
        public static string TelleMexAppId { get { return Current.tellemexAppId; } }
        public static string TellemexAppSecret { get { return Current.tellemexAppSecret; } }
        public static bool UseProfileApi { get { return Current.useProfileApi; } }
        public static string PRD_AccountClientId { get { return Current.prdAccountClientId; } }
        public static string STG_AccountClientId { get { return Current.stgAccountClientId; } }
        public static string PRD_UserAPIDomain { get { return Current.prdUserApiDomain; } }
        public static string STG_UserAPIDomain { get { return Current.stgUserApiDomain; } }
        public static string DEV_UserAPIDomain { get { return Current.devUserApiDomain; } }
        public static string PRD_CN_UserAPIDomain { get { return Current.prdCnUserApiDomain; } }
        public static string STG_CN_UserAPIDomain { get { return Current.stgCnUserApiDomain; } }
        public static string VRHomePackageName { get { return Current.vrHomePackageName; } }
        public static string APP_DataFolderName { get { return Current.appDataFolderName; } }
        public static string PID_SyncFile { get { return Current.pidSyncFile; } }
        public static string PID_SyncEncFile { get { return Current.pidSyncEncFile; } }
        public static string PID_SyncFile_CN { get { return Current.pidSyncFileCn; } }
        public static string PID_SyncEncFile_CN { get { return Current.pidSyncEncFileCn; } }
        public static string PID_TellemexFile { get { return Current.pidTellemexFile; } }
        public static string PID_TellemexEncFile { get { return Current.pidTellemexEncFile; } }

        // The user API domain in use: the one the setting file names, else the production one.
        public static string UserApiDomain
        {
            // Falls back to prdUserApiDomain when userApiDomain is empty. That one may also be
            // empty.
            get { return string.IsNullOrEmpty(Current.userApiDomain) ? Current.prdUserApiDomain : Current.userApiDomain; }
        }

        // Reads the setting file again (after it was changed).
        public static void Reload()
        {
            settings = Load();
        }

        private static Settings Load()
        {
            // The persistent data folder is checked first, so a file there takes precedence over
            // the one in StreamingAssets.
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
                    // On Android, StreamingAssets lies inside the package, and File.Exists does
                    // not find files there.
                    if (File.Exists(path))
                    {
                        Settings loaded = JsonUtility.FromJson<Settings>(File.ReadAllText(path));
                        // A read error is logged, and the next folder is tried.
                        if (loaded != null)
                        {
                            Debug.Log("[ViveRegisterApp::Load] Loaded " + path);
                            return loaded;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("[ViveRegisterApp::Load] Read " + path + " failed: " + ex.Message);
                }
            }

            Debug.LogWarning("[ViveRegisterApp::Load] No " + SETTING_FILENAME + ", the app registration is empty.");
            // With no file, every value is empty except the defaulted header key and the folder
            // and file names.
            return new Settings();
        }
    }
}
