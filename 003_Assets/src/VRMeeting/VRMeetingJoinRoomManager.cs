using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Multiplayer;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Session;

namespace VRMeeting
{
    // Joins the file rooms (meeting rooms, personal offices) through the web service: asks the backend for the room,
    // keeps the answered FileRoomData in the session data, points the web requests at the room's server area,
    // sets the multiplayer app ids of the room and waits until the room's scene assets are ready.
    public class VRMeetingJoinRoomManager : ManagerComponent<VRMeetingJoinRoomManager>
    {
        public delegate void JoinRoomResultCallback(JoinRoomResultType result, string message);
        public delegate void FileRoomInfoCallback(FileRoomData fileRoomData, string message);

        // The kind of room the user is in now (set when the room state starts).
        public static JoinRoomType CurrentRoomType = JoinRoomType.UnKnow;

        [SerializeField]
        private string personalOfficeCustomScene = "PersonalOffice";

        // The custom scene key of the personal offices.
        public string PersonalOfficeCustomScene
        {
            get { return personalOfficeCustomScene; }
        }

        // The own personal office, as the room list of the backend gives it.
        public MeetingRoomInfo PersonalOfficeInfo { get; private set; }

        // The last room that was joined and entered.
        public FileRoomData LastJoinedFileRoomData { get; set; }

        /// <summary>
        /// Set by SetTestChangeScene and consumed by the next successful backend answer in
        /// OnJoinFileRoomComplete.
        /// </summary>
        private bool hasTestChangeScene = false;
        private long testChangeSceneUgcId = -1;
        private string testChangeSceneKey = string.Empty;

        // The next joined room loads this scene instead of its own (scene tests).
        public void SetTestChangeScene(long ugcSceneId, string sceneKey)
        {
            Debug.Log("[VRMeetingJoinRoomManager::SetTestChangeScene] ugcSceneId: " + ugcSceneId + ", sceneKey: " + sceneKey);
            hasTestChangeScene = true;
            testChangeSceneUgcId = ugcSceneId;
            testChangeSceneKey = sceneKey;
        }

        // Asks the backend for the room by its ID and password, without entering it.
        public void RequestFileRoomInfo(string roomId, string password, FileRoomInfoCallback callback)
        {
            // Does not touch the session data; on success the message is empty.
            if (string.IsNullOrEmpty(roomId) || string.IsNullOrEmpty(password))
            {
                Callback(callback, null, "Room ID or password is empty.");
                return;
            }

            EnterContentRoomData data = new EnterContentRoomData();
            data.roomId = roomId;
            data.password = password;

            VrMeetingWebServiceHelper webService = new VrMeetingWebServiceHelper();
            webService.JoinFileRoomRequest(data,
                fileRoomData =>
                {
                    if (fileRoomData == null)
                    {
                        Callback(callback, null, "The file room data is null.");
                    }
                    else if (!fileRoomData.success)
                    {
                        Callback(callback, null, fileRoomData.error);
                    }
                    else
                    {
                        Callback(callback, fileRoomData, string.Empty);
                    }
                },
                (string error) => Callback(callback, null, error));
        }

        // Asks the backend for the room by its token and password, without entering it.
        public void JoinFileRoomToGetInfo(string token, string password, System.Action<FileRoomData> onComplete, System.Action<string> onError)
        {
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(password))
            {
                if (onError != null)
                {
                    // The token is checked first. The error text is the result type's name, not a
                    // sentence.
                    onError(string.IsNullOrEmpty(token) ? JoinRoomResultType.RoomTokenEmpty.ToString() : JoinRoomResultType.RoomPasswordEmpty.ToString());
                }
                return;
            }

            EnterContentRoomByTokenData data = new EnterContentRoomByTokenData();
            data.roomToken = token;
            data.password = password;

            VrMeetingWebServiceHelper webService = new VrMeetingWebServiceHelper();
            webService.JoinFileRoomByTokenRequest(data,
                fileRoomData =>
                {
                    if (fileRoomData == null || !fileRoomData.success)
                    {
                        if (onError != null)
                        {
                            onError(fileRoomData == null ? JoinRoomResultType.FileRoomDataIsNull.ToString() : fileRoomData.error);
                        }
                        return;
                    }

                    if (onComplete != null)
                    {
                        onComplete(fileRoomData);
                    }
                },
                (string error) =>
                {
                    if (onError != null)
                    {
                        onError(error);
                    }
                });
        }

        // Joins the room by its ID and password.
        public void JoinFileRoom(string roomId, string password, JoinRoomResultCallback callback)
        {
            Debug.Log("[VRMeetingJoinRoomManager::JoinFileRoom] roomId: " + roomId);

            if (string.IsNullOrEmpty(password))
            {
                Callback(callback, JoinRoomResultType.RoomPasswordEmpty, "The room password is empty.");
                return;
            }
            if (VRMeetingDataManager.instance.SessionData == null)
            {
                Callback(callback, JoinRoomResultType.SessionDataIsNull, "The session data is null.");
                return;
            }

            // The session's meeting room data is created before the request, so it exists even
            // when the join later fails.
            VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData(roomId, password, MultiplayerServer.OfficialServer);

            EnterContentRoomData data = new EnterContentRoomData();
            data.roomId = roomId;
            data.password = password;

            VrMeetingWebServiceHelper webService = new VrMeetingWebServiceHelper();
            // A request error reports FileRoomDataIsNotSuccess here, while the token variant
            // reports JoinRecurrentRoomFail.
            webService.JoinFileRoomRequest(data,
                fileRoomData => OnJoinFileRoomComplete(fileRoomData, callback),
                (string error) => Callback(callback, JoinRoomResultType.FileRoomDataIsNotSuccess, error));
        }

        // Joins the room by its token and password (recurring meetings, room to room, personal offices).
        public void JoinFileRoomByToken(string roomId, string password, string token, JoinRoomResultCallback callback)
        {
            Debug.Log("[VRMeetingJoinRoomManager::JoinFileRoomByToken] roomId: " + roomId);

            if (string.IsNullOrEmpty(token))
            {
                Callback(callback, JoinRoomResultType.RoomTokenEmpty, "The room token is empty.");
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                Callback(callback, JoinRoomResultType.RoomPasswordEmpty, "The room password is empty.");
                return;
            }
            if (VRMeetingDataManager.instance.SessionData == null)
            {
                Callback(callback, JoinRoomResultType.SessionDataIsNull, "The session data is null.");
                return;
            }

            // As in JoinFileRoom, the session room data is created before the backend answers.
            VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData(roomId, password, MultiplayerServer.OfficialServer);

            EnterContentRoomByTokenData data = new EnterContentRoomByTokenData();
            data.roomToken = token;
            data.password = password;

            VrMeetingWebServiceHelper webService = new VrMeetingWebServiceHelper();
            webService.JoinFileRoomByTokenRequest(data,
                fileRoomData => OnJoinFileRoomComplete(fileRoomData, callback),
                (string error) => Callback(callback, JoinRoomResultType.JoinRecurrentRoomFail, error));
        }

        // Finds the own personal office in the room list of the backend and joins it.
        public void DirectlyJoinPersonalOffice(JoinRoomResultCallback callback)
        {
            Debug.Log("[VRMeetingJoinRoomManager::DirectlyJoinPersonalOffice]");

            WebServiceRoomManagementHelper service = new WebServiceRoomManagementHelper();
            service.GetPersonalOfficeList(VRMeetingDataManager.instance.IPData.CountryCode, (AccountBaseResult result) =>
            {
                // Any result code other than 1 is treated as a failed list download.
                if (result == null || result.nResultCode != 1)
                {
                    Debug.LogError("[VRMeetingJoinRoomManager::DirectlyJoinPersonalOffice] Fail to download the meeting list, result code: " + (result == null ? "null" : result.nResultCode.ToString()));
                    Callback(callback, JoinRoomResultType.FailDownloadMeetingList, "Fail to download the meeting list.");
                    return;
                }

                List<MeetingRoomInfo> rooms = result.GetResultObject() as List<MeetingRoomInfo>;
                MeetingRoomInfo selfOffice = null;
                if (rooms != null)
                {
                    foreach (MeetingRoomInfo room in rooms)
                    {
                        // The first room with the personal office scene key is taken, and its
                        // hostCode serves as the join password.
                        if (room != null && room.customScene == PersonalOfficeCustomScene)
                        {
                            selfOffice = room;
                            break;
                        }
                    }
                }

                if (selfOffice == null)
                {
                    Debug.LogError("[VRMeetingJoinRoomManager::DirectlyJoinPersonalOffice] There's no personal office in the meeting list.");
                    Callback(callback, JoinRoomResultType.FailDownloadMeetingList, "There's no personal office in the meeting list.");
                    return;
                }

                PersonalOfficeInfo = selfOffice;
                JoinFileRoomByToken(selfOffice.roomId, selfOffice.hostCode, selfOffice.token, (JoinRoomResultType joinResult, string message) =>
                {
                    if (joinResult == JoinRoomResultType.Success)
                    {
                        // Kept only on success, and taken from the session's current room data
                        // after the join.
                        ManagerComponent<VRMeetingRoomToRoomManager>.Instance.SelfPersonalOfficeFileRoomData = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;
                    }
                    Callback(callback, joinResult, message);
                });
            });
        }

        /// <summary>
        /// The steps run in this order: checks, test scene override, session room data, server URL,
        /// host flag, app ids, then the scene assets. A failure after the session room data is
        /// stored leaves the earlier state as set.
        /// </summary>
        private void OnJoinFileRoomComplete(FileRoomData fileRoomData, JoinRoomResultCallback callback)
        {
            if (VRMeetingDataManager.instance.SessionData == null)
            {
                Callback(callback, JoinRoomResultType.SessionDataIsNull, "The session data is null.");
                return;
            }
            if (fileRoomData == null)
            {
                Callback(callback, JoinRoomResultType.FileRoomDataIsNull, "The file room data is null.");
                return;
            }
            if (!fileRoomData.success)
            {
                // Uses the localized text for the backend error key when there is one, otherwise
                // the raw error.
                string message = LanguageText(ManagerComponent<WebRequestManager>.Instance.GetErrorMsgL10nKey(fileRoomData.error));
                Callback(callback, JoinRoomResultType.FileRoomDataIsNotSuccess, string.IsNullOrEmpty(message) ? fileRoomData.error : message);
                return;
            }

            // The override applies to one successful join only and is cleared here.
            if (hasTestChangeScene)
            {
                fileRoomData.customScene = testChangeSceneKey;
                fileRoomData.ugcSceneId = testChangeSceneUgcId;
                hasTestChangeScene = false;
            }

            VRMeetingDataManager.instance.SessionData.SetFileRoomData(fileRoomData);

            // An empty areaAddress resets the web requests to the default server; otherwise later
            // requests go to the room's area.
            if (string.IsNullOrEmpty(fileRoomData.areaAddress))
            {
                // The server returned no area, use the default "join room" url.
                ManagerComponent<WebRequestManager>.Instance.ResetServerUrl();
                Debug.LogWarning("[VRMeetingJoinRoomManager::OnJoinFileRoomComplete] Server returned empty URL, use the default \"join room\" URL instead");
            }
            else
            {
                ManagerComponent<WebRequestManager>.Instance.ServerUrl = fileRoomData.areaAddress;
            }

            VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = fileRoomData.isHost;

            // The app ids come from the multiplayer manager on China SKU builds and from the
            // license data otherwise. Both pass through the room data's DecryptString.
            if (Version.IsChinaSku)
            {
                NetworkManager.instance.ReAssignAppId(fileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.chinaNetworkAppId));
                NetworkManager.instance.ReAssignVoiceAppId(fileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.chinaVoiceAppId));
            }
            else
            {
                NetworkManager.instance.ReAssignAppId(fileRoomData.DecryptString(ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.appId));
                NetworkManager.instance.ReAssignVoiceAppId(fileRoomData.DecryptString(ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.voiceAppId));
            }

            // This check runs after the session, server URL and app ids are already changed, so
            // they stay changed on this failure.
            if (VRMeetingDataManager.instance.PersonalSavedData == null)
            {
                Callback(callback, JoinRoomResultType.PersonalSavedDataIsNull, "The personal saved data is null.");
                return;
            }

            // Success is reported only once the scene assets are ready, which can be frames later.
            VRMeetingScenesAssetBundleManager.Instance.CheckToDownloadSceneAsset(fileRoomData.customScene, fileRoomData.ugcSceneId);
            VRMeetingScenesAssetBundleManager.Instance.WaitingForAssetReady(fileRoomData.customScene, (bool isReady) =>
            {
                if (isReady)
                {
                    Callback(callback, JoinRoomResultType.Success, string.Empty);
                }
                else
                {
                    Callback(callback, JoinRoomResultType.LoadAssetBundleSceneFail, "Fail to load the scene assets of " + fileRoomData.customScene);
                }
            });
        }

        /// <summary>
        /// Returns an empty string when there is no key or no language manager, so the caller falls
        /// back to the raw error.
        /// </summary>
        private static string LanguageText(string key)
        {
            if (string.IsNullOrEmpty(key) || SmartLocalization.LanguageManager.Instance == null)
            {
                return string.Empty;
            }
            return SmartLocalization.LanguageManager.Instance.GetTextValue(key);
        }

        /// <summary>
        /// Every join result passes here, so each failure is logged once; a null callback is
        /// allowed.
        /// </summary>
        private static void Callback(JoinRoomResultCallback callback, JoinRoomResultType result, string message)
        {
            if (result == JoinRoomResultType.Success)
            {
                Debug.Log("[VRMeetingJoinRoomManager] Join room success.");
            }
            else
            {
                Debug.LogError("[VRMeetingJoinRoomManager] Join room fail: " + result + ", " + message);
            }

            if (callback != null)
            {
                callback(result, message);
            }
        }

        /// <summary>
        /// Unlike the join variant, this logs nothing.
        /// </summary>
        private static void Callback(FileRoomInfoCallback callback, FileRoomData fileRoomData, string message)
        {
            if (callback != null)
            {
                callback(fileRoomData, message);
            }
        }
    }
}
