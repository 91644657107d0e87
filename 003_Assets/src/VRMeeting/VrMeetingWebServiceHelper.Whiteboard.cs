using System;
using CallbackDefs;
using System.Collections.Generic;
using CommonComponent;
using Draw3D;
using UnityEngine;
using VRMeeting.Whiteboard;

namespace VRMeeting
{
    /// <summary>
    /// Whiteboards of the current room kept by the meeting backend: the boards of the user, their lines and snapshots.
    /// The answers are given as the raw json (SingleWhiteboardData, WhiteboardFullData or lists of them).
    /// </summary>
    public partial class VrMeetingWebServiceHelper
    {
        [Serializable]
        private class WhiteboardRequestData
        {
            public string roomToken;
            public long whiteboardId;
            public string customData;
        }

        /// <summary>
        /// Each request fills only one of the two arrays: lineData for adding, lineIds for
        /// removing. The other stays null.
        /// </summary>
        [Serializable]
        private class WhiteboardLinesRequestData
        {
            public string roomToken;
            public long whiteboardId;
            // json of each line, for adding
            public string[] lineData;
            // server ids of the lines, for removing
            public long[] lineIds;
        }

        public void GetSelfWhiteboardListRequest(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // Board id 0 because the list request targets no single board.
            ExecuteWhiteboardRequest(GET_SELF_WHITEBOARD_LIST_WEB_API, NewWhiteboardRequestData(0), inCb, inErrorCb);
        }

        public void GetWhiteboardDataByIdRequest(long inBoardId, StringDelegate inCb, StringDelegate inErrorCb)
        {
            ExecuteWhiteboardRequest(GET_WHITEBOARD_DATA_WEB_API, NewWhiteboardRequestData(inBoardId), inCb, inErrorCb);
        }

        public void CreateSelfWhiteboardRequest(StringDelegate inCb, StringDelegate inErrorCb)
        {
            // Also 0 here, since the board does not exist yet.
            ExecuteWhiteboardRequest(CREATE_SELF_WHITEBOARD_WEB_API, NewWhiteboardRequestData(0), inCb, inErrorCb);
        }

        public void UpdateSelfWhiteboardRequest(long inBoardId, WhiteboardCustomData inCustomData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WhiteboardRequestData requestData = NewWhiteboardRequestData(inBoardId);
            // Null custom data is sent as an empty string, not left out.
            requestData.customData = null == inCustomData ? string.Empty : JsonUtility.ToJson(inCustomData);
            ExecuteWhiteboardRequest(UPDATE_SELF_WHITEBOARD_WEB_API, requestData, inCb, inErrorCb);
        }

        public void RemoveWhiteboardDataByIdRequest(long inBoardId, StringDelegate inCb, StringDelegate inErrorCb)
        {
            ExecuteWhiteboardRequest(REMOVE_WHITEBOARD_DATA_WEB_API, NewWhiteboardRequestData(inBoardId), inCb, inErrorCb);
        }

        public void ForceRemoveWhiteboardDataByIdRequest(long inBoardId, StringDelegate inCb, StringDelegate inErrorCb)
        {
            ExecuteWhiteboardRequest(FORCE_REMOVE_WHITEBOARD_DATA_WEB_API, NewWhiteboardRequestData(inBoardId), inCb, inErrorCb);
        }

        public void AddLinesOnWhiteboardRequest(long inBoardId, List<WhiteboardLine> inLines, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WhiteboardLinesRequestData requestData = NewWhiteboardLinesRequestData(inBoardId);
            // A null list still sends the request, with an empty array.
            int count = null == inLines ? 0 : inLines.Count;
            requestData.lineData = new string[count];
            for (int i = 0; i < count; ++i)
            {
                requestData.lineData[i] = JsonUtility.ToJson(inLines[i]);
            }
            ExecuteWhiteboardRequest(ADD_LINES_ON_WHITEBOARD_WEB_API, requestData, inCb, inErrorCb);
        }

        public void RemoveLinesOnWhiteboardRequest(long inBoardId, List<WhiteboardLine> inLines, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WhiteboardLinesRequestData requestData = NewWhiteboardLinesRequestData(inBoardId);
            int count = null == inLines ? 0 : inLines.Count;
            requestData.lineIds = new long[count];
            for (int i = 0; i < count; ++i)
            {
                // Only the id is sent; the line's json is not needed for removal.
                requestData.lineIds[i] = inLines[i].assignedId;
            }
            ExecuteWhiteboardRequest(REMOVE_LINES_ON_WHITEBOARD_WEB_API, requestData, inCb, inErrorCb);
        }

        public void UploadWhiteboardSnpashotRequest(long inBoardId, string inFileName, byte[] inPngData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            // The snapshot goes as a multipart form, not json. The png bytes go under
            // "filetoupload" with the given file name.
            WWWForm formData = new WWWForm();
            formData.AddField("roomToken", GetWhiteboardRoomToken());
            formData.AddField("whiteboardId", inBoardId.ToString());
            formData.AddBinaryData("filetoupload", inPngData, inFileName, "image/png");
            formData.AddField("version", Version.GetFullVersion());

            // Reused for the api, POST and auth token. m_UseJson must be cleared after this call,
            // because the helper sets it to true.
            WebRequestData requestData = CreateTableRequestData(UPLOAD_WHITEBOARD_SNAPSHOT_WEB_API, formData);
            requestData.m_UseJson = false;
            requestData.m_Cb = inCb;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }

        /// <summary>
        /// Outside a room this logs and returns an empty token, and the request that uses it is
        /// still sent.
        /// </summary>
        private static string GetWhiteboardRoomToken()
        {
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.SessionData &&
                null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            }
            Debug.LogError("[VrMeetingWebServiceHelper][GetWhiteboardRoomToken] Not in a room");
            return string.Empty;
        }

        private static WhiteboardRequestData NewWhiteboardRequestData(long inBoardId)
        {
            WhiteboardRequestData requestData = new WhiteboardRequestData();
            requestData.roomToken = GetWhiteboardRoomToken();
            requestData.whiteboardId = inBoardId;
            return requestData;
        }

        private static WhiteboardLinesRequestData NewWhiteboardLinesRequestData(long inBoardId)
        {
            WhiteboardLinesRequestData requestData = new WhiteboardLinesRequestData();
            requestData.roomToken = GetWhiteboardRoomToken();
            requestData.whiteboardId = inBoardId;
            return requestData;
        }

        private void ExecuteWhiteboardRequest(string inApi, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            // With no manager, the request is dropped after logging and neither callback is ever
            // called.
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][ExecuteWhiteboardRequest] WebRequestManager is null, api : " + inApi);
                return;
            }
            WebRequestData requestData = CreateTableRequestData(inApi, inData);
            requestData.m_Cb = inCb;
            requestData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(requestData);
        }
    }
}
