using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Table;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        #region Table seats

        // Web API - EnterSeatOfTableRequest : answers the seat and the user of the request
        public void EnterSeatOfTableRequest(EnterSeatOfTableInputModel inData, TableRequestCallbackDef.EnterSeatCallback inCb)
        {
            // Kept in a field that the answer reads when it arrives, so a second call before the
            // first answer replaces the callback and both answers reach the newer one.
            enterSeatCb = inCb;
            // Captured now so the answer reports the seat and user of this request; null input
            // gives an empty guid and seat -1.
            string userGuid = inData != null ? inData.userGuid : string.Empty;
            int seatIndex = inData != null ? inData.seatIndex : -1;

            WebRequestData tempNewWebData = CreateTableRequestData(ENTER_SEAT_OF_TABLE_WEB_API, inData);
            tempNewWebData.m_Cb = (string inStr) =>
            {
                if (enterSeatCb != null)
                {
                    enterSeatCb(true, userGuid, seatIndex, TableRequestCallbackDef.TableSharingControlCode.Normal);
                }
            };
            tempNewWebData.m_ErrorCb = (string inStr) =>
            {
                Debug.LogError("[VrMeetingWebServiceHelper][EnterSeatOfTableRequest] " + inStr);
                if (enterSeatCb != null)
                {
                    enterSeatCb(false, userGuid, seatIndex, TableErrorToControlCode(inStr));
                }
            };

            WebRequestManager.Instance.ExecuteWebRequest(tempNewWebData);
        }

        // Web API - LeaveSeatOfTableRequest : answers the seat and the user of the request
        public void LeaveSeatOfTableRequest(EnterSeatOfTableInputModel inData, TableRequestCallbackDef.LeaveSeatCallback inCb, bool isImmediately = false)
        {
            leaveSeatCb = inCb;
            string userGuid = inData != null ? inData.userGuid : string.Empty;
            int seatIndex = inData != null ? inData.seatIndex : -1;

            WebRequestData tempNewWebData = CreateTableRequestData(LEAVE_SEAT_OF_TABLE_WEB_API, inData);
            tempNewWebData.m_Cb = (string inStr) =>
            {
                if (leaveSeatCb != null)
                {
                    leaveSeatCb(true, userGuid, seatIndex, TableRequestCallbackDef.TableSharingControlCode.Normal);
                }
            };
            tempNewWebData.m_ErrorCb = (string inStr) =>
            {
                Debug.LogError("[VrMeetingWebServiceHelper][LeaveSeatOfTableRequest] " + inStr);
                if (leaveSeatCb != null)
                {
                    leaveSeatCb(false, userGuid, seatIndex, TableErrorToControlCode(inStr));
                }
            };

            if (isImmediately)
            {
                WebRequestManager.Instance.ExecuteImmediately(tempNewWebData);
            }
            else
            {
                WebRequestManager.Instance.ExecuteWebRequest(tempNewWebData);
            }
        }

        // Web API - ForceCloseTableRequest : closes the table of the room whoever shares it
        public void ForceCloseTableRequest(ShareMeetingTableInputModel inData, TableRequestCallbackDef.TableCloseCallback inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Field read by both the success and the error path, so a later call replaces the
            // callback that an earlier pending request will answer.
            closeTableCb = inCb;

            WebRequestData tempNewWebData = CreateTableRequestData(FORCE_CLOSE_TABLE_WEB_API, inData);
            tempNewWebData.m_Cb = OnCloseTableComplete;
            tempNewWebData.m_ErrorCb = (string inStr) =>
            {
                // The table close callback gets the failure first, then the caller's own error
                // callback gets the raw error string.
                OnCloseTableError(inStr);
                if (inErrorCb != null)
                {
                    inErrorCb(inStr);
                }
            };

            WebRequestManager.Instance.ExecuteWebRequest(tempNewWebData);
        }

        private void OnCloseTableError(string inStr)
        {
            Debug.LogError("[VrMeetingWebServiceHelper][OnCloseTableError] " + inStr);
            if (closeTableCb != null)
            {
                closeTableCb(false, TableErrorToControlCode(inStr));
            }
        }

        /// <summary>
        /// Shared by the table and whiteboard requests: always a POST with a json body. The auth
        /// token is set only when the whole profile chain exists; otherwise the request goes out
        /// without one.
        /// </summary>
        private WebRequestData CreateTableRequestData(string inApi, object inData)
        {
            WebRequestData tempNewWebData = new WebRequestData();
            tempNewWebData.m_Api = inApi;
            tempNewWebData.m_Method = WEB_REQUEST_METHOD.Post;
            tempNewWebData.m_UseJson = true;

            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData &&
                null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                tempNewWebData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            tempNewWebData.m_Data = inData;
            return tempNewWebData;
        }

        /// <summary>
        /// Exact, case-sensitive match on the error string; any other text, including null, maps to
        /// Others.
        /// </summary>
        private static TableRequestCallbackDef.TableSharingControlCode TableErrorToControlCode(string inStr)
        {
            switch (inStr)
            {
                case "Request timeout":
                    return TableRequestCallbackDef.TableSharingControlCode.NetworkTimeOut;
                case "ERROR_MEETING_TABLE_SHARE_TABLE_ALREADY_OCCUPIED_BY_OTHERS":
                    return TableRequestCallbackDef.TableSharingControlCode.TableIsAlreadyShared;
                default:
                    return TableRequestCallbackDef.TableSharingControlCode.Others;
            }
        }

        #endregion
    }
}
