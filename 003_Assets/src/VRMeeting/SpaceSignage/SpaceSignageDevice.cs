using CallbackDefs;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.SpaceSignage
{
    // Saves what the space signages of the room show on the server.
    public class SpaceSignageDevice : MonoBehaviour
    {
        /// <summary>
        /// Relative API path. WebRequestManager combines it with its server settings.
        /// </summary>
        private const string ADD_SIGNAGE_OBJECT_WEB_API = "spacesignage/addsignageobject";

        /// <summary>
        /// Saves the media URL for one signage in the current room. Errors are logged here, and
        /// success goes to inCb, which may be null.
        /// </summary>
        public void SendSpaceSignageImageToServer(string inObjId, string inMediaUrl, string inExtraData, StringDelegate inCb)
        {
            AddSignageObjectInputModel data = new AddSignageObjectInputModel();
            data.signageObjId = inObjId;
            // The room token sent here is the one other clients check before applying a signage
            // update.
            data.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.mediaUrl = inMediaUrl;
            data.extraData = inExtraData;

            WebRequestData webApi = new WebRequestData();
            webApi.m_Api = ADD_SIGNAGE_OBJECT_WEB_API;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;
            // The auth token is set only when the whole profile chain exists. Otherwise the
            // request goes out without one.
            if (VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = data;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = OnSendError;

            WebRequestManager.Instance.ExecuteWebRequest(webApi);
        }

        private void OnSendError(string inErr)
        {
            Debug.LogError("[SpaceSignageDevice][OnSendError] " + inErr);
        }
    }
}
