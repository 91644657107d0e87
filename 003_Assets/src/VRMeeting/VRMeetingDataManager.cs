using System;
using System.Collections;
using System.IO;
using CommonComponent;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.SavedData;
using VRMeeting.Users;

namespace VRMeeting
{
    // Holds the data of the app: the users, the current session, the saved data of the account and the ip data.
    public class VRMeetingDataManager : MonoBehaviour
    {
        /// <summary>
        /// Relative API path; RequestIPData pairs it with
        /// WebRequestManager.Instance.LoginServerUrl.
        /// </summary>
        private const string GET_IP_DATA_WEB_API = "ip/getipdata";

        private static VRMeetingDataManager dataManager;

        private UsersDataHandler usersData;
        private SessionDataHandler sessionData;
        private PersonalSavedDataHandler personalSavedData;
        private IPData ipData = new IPData();

        public static VRMeetingDataManager instance
        {
            get
            {
                if (!dataManager)
                {
                    // The first lookup falls back to a scene search, so a manager placed in the
                    // scene is found even if its Awake has not run yet.
                    dataManager = FindObjectOfType(typeof(VRMeetingDataManager)) as VRMeetingDataManager;

                    // Nothing in the scene: a new GameObject is made so callers never get null
                    // from this property.
                    if (!dataManager)
                    {
                        Debug.LogWarning("[VRMeetingDataManager] No VRMeetingDataManager in the scene, create one.");
                        GameObject go = new GameObject(typeof(VRMeetingDataManager).Name);
                        dataManager = go.AddComponent<VRMeetingDataManager>();
                    }
                }
                return dataManager;
            }
        }

        public UsersDataHandler UsersData
        {
            get
            {
                InitHandlers();
                return usersData;
            }
        }

        public SessionDataHandler SessionData
        {
            get
            {
                InitHandlers();
                return sessionData;
            }
        }

        public PersonalSavedDataHandler PersonalSavedData
        {
            get
            {
                InitHandlers();
                return personalSavedData;
            }
        }

        public IPData IPData
        {
            get { return ipData; }
        }

        public bool IsShowingFpsInfo { get; set; }

        private void Awake()
        {
            if (dataManager == null)
            {
                // Only the first instance becomes the shared one; a later instance still sets up
                // its own handlers but does not replace it.
                dataManager = this;
            }
            InitHandlers();
        }

        /// <summary>
        /// Every handler accessor calls this, so the handlers work even before Awake has run. It
        /// reuses components already on this GameObject and adds only the ones that are missing.
        /// </summary>
        private void InitHandlers()
        {
            if (usersData == null)
            {
                usersData = GetComponent<UsersDataHandler>();
                if (usersData == null)
                {
                    usersData = gameObject.AddComponent<UsersDataHandler>();
                }
            }
            // Restores the local user whenever it is absent, so UsersData.Me is non-null after any
            // accessor call unless AddUser fails.
            if (usersData.Me == null)
            {
                CreateSelfUser();
            }

            if (sessionData == null)
            {
                sessionData = GetComponent<SessionDataHandler>();
                if (sessionData == null)
                {
                    sessionData = gameObject.AddComponent<SessionDataHandler>();
                }
            }

            if (personalSavedData == null)
            {
                personalSavedData = GetComponent<PersonalSavedDataHandler>();
                if (personalSavedData == null)
                {
                    personalSavedData = gameObject.AddComponent<PersonalSavedDataHandler>();
                }
            }
        }

        // The local user exists from the start; its id and token are filled in when the user signs in.
        private void CreateSelfUser()
        {
            usersData.AddUser(string.Empty, string.Empty, string.Empty, UserStatus.Online, UserRelationship.Myself);
        }

        /// <summary>
        /// Order of precedence: a China build always wins, then IP data with a valid country code,
        /// then the signed-in profile's location. If none of these apply, it returns false.
        /// </summary>
        public bool IsChinaRegion()
        {
            if (Version.IsChinaSku)
            {
                return true;
            }
            if (ipData != null && ipData.IsInited && ipData.IsContryCodeValid())
            {
                return ipData.IsChina();
            }
            return UsersData.Me != null && UsersData.Me.Profile != null && UsersData.Me.Profile.IsLocationChina();
        }

        public void RequestIPData()
        {
            Debug.Log("[VRMeetingDataManager][RequestIPData]");

            WebRequestData webData = new WebRequestData();
            webData.m_Url = WebRequestManager.Instance.LoginServerUrl;
            webData.m_Api = GET_IP_DATA_WEB_API;
            webData.m_Method = WEB_REQUEST_METHOD.Get;
            webData.m_UseJson = false;
            // Before sign-in there is no profile, so the request goes out without an auth token.
            if (UsersData.Me != null && UsersData.Me.Profile != null)
            {
                webData.m_AuthToken = UsersData.Me.Profile.TellemexToken;
            }
            webData.m_Data = null;
            webData.m_Cb = OnRequestIPDataComplete;
            webData.m_ErrorCb = OnRequestIPDataError;

            WebRequestManager.Instance.ExecuteWebRequest(webData);
        }

        private void OnRequestIPDataComplete(string inData)
        {
            IPData result = null;
            try
            {
                // If parsing throws or yields null, the method returns early and the current
                // ipData keeps its old values.
                result = JsonUtility.FromJson<IPData>(inData);
            }
            catch (Exception ex)
            {
                Debug.LogError("[VRMeetingDataManager][OnRequestIPDataComplete] Parse ip data failed: " + ex.Message);
            }

            if (result == null)
            {
                Debug.LogError("[VRMeetingDataManager][OnRequestIPDataComplete] No ip data.");
                return;
            }

            // Copies into the existing object rather than replacing it, so a reference taken
            // earlier from IPData sees the new values.
            ipData.SetData(result);
        }

        private void OnRequestIPDataError(string inError)
        {
            Debug.LogError("[VRMeetingDataManager][OnRequestIPDataError] " + inError);
        }

        // Reads a text config that ships in StreamingAssets; a copy in the persistent data folder takes its place.
        public void LoadStreamingAssetsTextConfig(string inFileName, Action<string> inCallback)
        {
            string text = string.Empty;
            // The persistent folder comes first, so a copy saved there overrides the shipped one.
            string[] folders = new string[] { Application.persistentDataPath, Application.streamingAssetsPath };

            for (int i = 0; i < folders.Length; i++)
            {
                if (string.IsNullOrEmpty(folders[i]))
                {
                    continue;
                }

                string path = Path.Combine(folders[i], inFileName);
                // A URL-style path cannot go through File, so it is read with UnityWebRequest. The
                // method returns at once and the callback fires later from the coroutine.
                if (path.Contains("://"))
                {
                    StartCoroutine(LoadTextFromUrl(path, inFileName, inCallback));
                    return;
                }
                try
                {
                    if (File.Exists(path))
                    {
                        text = File.ReadAllText(path);
                        Debug.Log("[VRMeetingDataManager][LoadStreamingAssetsTextConfig] Loaded " + path);
                        // An existing but empty file still ends the search, so the callback gets
                        // an empty string and the StreamingAssets copy is not read.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // A read error is logged and the next folder is tried.
                    Debug.LogError("[VRMeetingDataManager][LoadStreamingAssetsTextConfig] Read " + path + " failed: " + ex.Message);
                }
            }

            if (string.IsNullOrEmpty(text))
            {
                Debug.Log("[VRMeetingDataManager][LoadStreamingAssetsTextConfig] No config: " + inFileName);
            }

            // The callback runs exactly once on this path, with an empty string when nothing was
            // found or read.
            inCallback?.Invoke(text);
        }

        private IEnumerator LoadTextFromUrl(string inPath, string inFileName, Action<string> inCallback)
        {
            string text = string.Empty;
            using (UnityWebRequest request = UnityWebRequest.Get(inPath))
            {
                // On any request error the callback gets an empty string, not null.
                yield return request.SendWebRequest();
                if (string.IsNullOrEmpty(request.error))
                {
                    text = request.downloadHandler.text;
                    Debug.Log("[VRMeetingDataManager][LoadStreamingAssetsTextConfig] Loaded " + inPath);
                }
                else
                {
                    Debug.Log("[VRMeetingDataManager][LoadStreamingAssetsTextConfig] No config: " + inFileName);
                }
            }
            inCallback?.Invoke(text);
        }

        public void Reset()
        {
            Debug.Log("[VRMeetingDataManager][Reset]");
            // Runs before the resets so none of the handlers is null. Because Me still exists at
            // this point, the self user has to be recreated explicitly after usersData.Reset().
            InitHandlers();

            usersData.Reset();
            CreateSelfUser();
            sessionData.ClearSessionData();
            personalSavedData.Reset();
            // This is a new object, so references to the old IPData keep the old data.
            ipData = new IPData();
            IsShowingFpsInfo = false;
        }
    }
}
