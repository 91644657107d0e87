using System;
using Newtonsoft.Json;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.SavedData
{
    // Holds the account's saved data (settings, progress, personal data) and keeps it on the server.
    public class PersonalSavedDataHandler : MonoBehaviour
    {
        public Action<bool> LoadDataCallback;

        private Data.TotalData totalData = new Data.TotalData();
        private bool isLoadedFromServer = false;

        public Data.TotalData TotalData
        {
            get { return totalData; }
        }

        public Data.Data CurrentData
        {
            // Reading this creates and stores the platform's Data when missing, so a read can
            // change totalData.
            get { return totalData.GetOrCreateData(CurrentPlatformKey); }
        }

        public bool IsLoadedFromServer
        {
            get { return isLoadedFromServer; }
        }

        /// <summary>
        /// Only Android and iPhone map to viewers. The editor and every other platform count as Pc.
        /// </summary>
        public static DataSavedPlatform CurrentPlatform
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return DataSavedPlatform.AndroidViewer;
                    case RuntimePlatform.IPhonePlayer:
                        return DataSavedPlatform.IosViewer;
                    default:
                        return DataSavedPlatform.Pc;
                }
            }
        }

        public static string CurrentPlatformKey
        {
            // The enum member name, e.g. "AndroidViewer". Renaming a member leaves data saved
            // under the old key unreachable.
            get { return CurrentPlatform.ToString(); }
        }

        public void LoadDataFromServer()
        {
            Debug.Log("[PersonalSavedDataHandler][LoadDataFromServer]");

            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.GetPersonalDataRequest(null, OnGetPersonalData, OnGetPersonalDataError);
        }

        private void OnGetPersonalData(string inData)
        {
            Data.TotalData loadedData = null;
            try
            {
                loadedData = ParseTotalData(inData);
            }
            catch (Exception ex)
            {
                Debug.LogError("[PersonalSavedDataHandler][OnGetPersonalData] Parse saved data failed: " + ex.Message);
                // A parse error is handled like a request error: the existing totalData is kept,
                // isLoadedFromServer is unchanged, and the callback gets false.
                OnGetPersonalDataError(ex.Message);
                return;
            }

            // Nothing saved is not an error. Defaults are used, and this still counts as loaded.
            if (loadedData == null)
            {
                Debug.Log("[PersonalSavedDataHandler][OnGetPersonalData] No saved data on server, use default data.");
                loadedData = new Data.TotalData();
            }

            // Replaces the whole object, so any TotalData or Data reference taken earlier no
            // longer belongs to this handler.
            totalData = loadedData;
            // make sure the current platform has its data
            totalData.GetOrCreateData(CurrentPlatformKey);
            isLoadedFromServer = true;

            LoadDataCallback?.Invoke(true);
        }

        private void OnGetPersonalDataError(string inError)
        {
            Debug.LogError("[PersonalSavedDataHandler][OnGetPersonalDataError] " + inError);

            if (totalData == null)
            {
                totalData = new Data.TotalData();
            }
            totalData.GetOrCreateData(CurrentPlatformKey);

            LoadDataCallback?.Invoke(false);
        }

        public void SaveDataToServer(Action<bool> inCallback = null)
        {
            Debug.Log("[PersonalSavedDataHandler][SaveDataToServer]");

            SetPersonalInfoData inputData = new SetPersonalInfoData();
            // The whole TotalData is serialized into a string field, giving json inside json,
            // which ParseTotalData unwraps.
            inputData.data = JsonConvert.SerializeObject(totalData);

            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.SetPersonalDataRequest(inputData,
                (inData) =>
                {
                    Debug.Log("[PersonalSavedDataHandler][SaveDataToServer] Saved.");
                    inCallback?.Invoke(true);
                },
                (inError) =>
                {
                    Debug.LogError("[PersonalSavedDataHandler][SaveDataToServer] Save failed: " + inError);
                    inCallback?.Invoke(false);
                });
        }

        public void Reset()
        {
            // Stays false until the next successful load.
            totalData = new Data.TotalData();
            isLoadedFromServer = false;
        }

        // The server keeps the saved data as a json text; it may come back as that text or as a json string holding it.
        public static Data.TotalData ParseTotalData(string inData)
        {
            if (string.IsNullOrEmpty(inData))
            {
                return null;
            }

            string json = inData.Trim();
            // A json null or an empty json string both mean nothing is saved.
            if (json == "null" || json == "\"\"")
            {
                return null;
            }

            if (json.StartsWith("\""))
            {
                // A quoted answer is a json string whose content is the real json.
                json = JsonConvert.DeserializeObject<string>(json);
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }
            }

            // {"data": "..."} as stored by SetPersonalInfoData
            SetPersonalInfoData wrapped = null;
            // A plain TotalData also has a "data" member (the platform dictionary), so the wrapper
            // is read only when HasLoginedAccount is absent.
            if (json.Contains("\"data\"") && !json.Contains("\"HasLoginedAccount\""))
            {
                wrapped = JsonConvert.DeserializeObject<SetPersonalInfoData>(json);
            }
            if (wrapped != null && !string.IsNullOrEmpty(wrapped.data))
            {
                json = wrapped.data;
            }

            // Throws on malformed json. OnGetPersonalData catches it.
            return JsonConvert.DeserializeObject<Data.TotalData>(json);
        }
    }
}
