using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    // The app keys of the multiplayer (Photon) and speech (Baidu, Google, Azure speech-to-text) services.
    // They are settings, read from LicenseConfig.txt (StreamingAssets, or the persistent data folder); without it they stay empty.
    public class VRMeetingLicenseManager : ManagerComponent<VRMeetingLicenseManager>
    {
        public const string LICENSE_CONFIG_FILENAME = "LicenseConfig.txt";

        [Serializable]
        public class PhotonLicense
        {
            public string appId = string.Empty;
            public string voiceAppId = string.Empty;
        }

        [Serializable]
        public class BaiduLicense
        {
            public string clientId = string.Empty;
            public string clientSecret = string.Empty;
        }

        [Serializable]
        public class GoogleS2TLicense
        {
            public string nonStreamingAuth = string.Empty;
        }

        [Serializable]
        public class AzureSpeechLicense
        {
            public string subscriptionKey = string.Empty;
            public string region = string.Empty;
        }

        [Serializable]
        public class License
        {
            public PhotonLicense photon = new PhotonLicense();
            public BaiduLicense baidu = new BaiduLicense();
            public GoogleS2TLicense googleS2T = new GoogleS2TLicense();
            public AzureSpeechLicense azureSpeech = new AzureSpeechLicense();
        }

        private License licenseData;

        /// <summary>
        /// Loads on first read if Awake has not run yet. After any load the result and all four of
        /// its sections are non-null.
        /// </summary>
        public License LicenseData
        {
            get
            {
                if (licenseData == null)
                {
                    LoadLicenseConfig();
                }
                return licenseData;
            }
        }

        /// <summary>
        /// A later LoadLicenseConfig call reloads the file and replaces licenseData.
        /// </summary>
        private void Awake()
        {
            if (licenseData == null)
            {
                LoadLicenseConfig();
            }
        }

        public void LoadLicenseConfig()
        {
            // Set by the callback and read right after the call below, so only a reply given
            // before LoadStreamingAssetsTextConfig returns is used.
            License loaded = null;
            VRMeetingDataManager.instance.LoadStreamingAssetsTextConfig(LICENSE_CONFIG_FILENAME, (inStr) =>
            {
                // A missing or empty file leaves loaded null, which falls through to the empty
                // defaults below.
                if (string.IsNullOrEmpty(inStr))
                {
                    return;
                }
                try
                {
                    loaded = JsonUtility.FromJson<License>(inStr);
                }
                catch (Exception ex)
                {
                    // A malformed file is logged and then treated like a missing one.
                    Debug.LogError("[VRMeetingLicenseManager][LoadLicenseConfig] Invalid " + LICENSE_CONFIG_FILENAME + ": " + ex.Message);
                }
            });

            if (loaded == null)
            {
                Debug.LogWarning("[VRMeetingLicenseManager][LoadLicenseConfig] No license config, the app keys are empty.");
                loaded = new License();
            }
            // Every section is made non-null, so callers can read a key such as photon.appId
            // without null checks.
            if (loaded.photon == null)
            {
                loaded.photon = new PhotonLicense();
            }
            if (loaded.baidu == null)
            {
                loaded.baidu = new BaiduLicense();
            }
            if (loaded.googleS2T == null)
            {
                loaded.googleS2T = new GoogleS2TLicense();
            }
            if (loaded.azureSpeech == null)
            {
                loaded.azureSpeech = new AzureSpeechLicense();
            }
            licenseData = loaded;
        }
    }
}
