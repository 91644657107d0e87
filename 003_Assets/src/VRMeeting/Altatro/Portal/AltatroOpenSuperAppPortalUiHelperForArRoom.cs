/*
 * Fetches the user's personal office list from the room-management web service when the portal
 * button is clicked, then opens a super-app portal into the AR personal room. OnUiBtnClick sends
 * the request and GetPersonalOfficeCallback receives the result. AssignArRoomData copies the first
 * room whose scene name starts with "ARPersonal" into the first entry of the shared data list. The
 * callback then gives every entry the anchor's pose and raises the open-portal event with that
 * first entry.
 */
using CommonComponent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Altatro.Events;

namespace VRMeeting.Altatro.Portal
{
    // This will retrieve personal office list. Only used in personal room only.
    public class AltatroOpenSuperAppPortalUiHelperForArRoom : AltatroOpenSuperAppPortalUiHelper
    {
        /// <summary>
        /// Holds the room list from the last successful callback and stays null until then.
        /// </summary>
        private List<MeetingRoomInfo> personalRoomList = null;

        public override void OnUiBtnClick()
        {
            WebServiceRoomManagementHelper webService = new WebServiceRoomManagementHelper();
            // The request is asynchronous and carries the country code from the stored IP data;
            // the result arrives later in GetPersonalOfficeCallback.
            webService.GetPersonalOfficeList(VRMeetingDataManager.instance.IPData.CountryCode, new AccountHelperCallBack(this.GetPersonalOfficeCallback));
        }

        private void GetPersonalOfficeCallback(AccountBaseResult inResult)
        {
            // Any result code other than 1 is logged and ends the flow without opening a portal.
            if (1 != inResult.nResultCode)
            {
                Debug.LogError("[AltatroOpenSuperAppPortalUiHelperForArRoom][GetPersonalOfficeCallback] nResultCode : " + inResult.nResultCode.ToString());
                return;
            }
            Debug.Log("[AltatroOpenSuperAppPortalUiHelperForArRoom][GetPersonalOfficeCallback] Got personal room meeting list");
            personalRoomList = (List<MeetingRoomInfo>)inResult.GetResultObject();
            if(personalRoomList != null)
            {
                AssignArRoomData();
                // Every entry, not just the first, gets the anchor's world position and Euler
                // rotation, so the portal opens where the anchor is.
                if(null != anchor && data != null)
                {
                    for (int i = 0; i < data.Count; ++i)
                    {
                        data[i].OpenOnPosition = anchor.transform.position;
                        data[i].OpenOnRotation = anchor.transform.rotation.eulerAngles;
                    }
                }
                // Reading data[0] works here because AssignArRoomData has just ensured the list
                // exists and has at least one entry.
                EventBus.TriggerEvent(new AltatroOpenSuperAppPortalEvent(data[0], "", null));
            }
            else
            {
                Debug.LogError("[AltatroOpenSuperAppPortalUiHelperForArRoom][GetPersonalOfficeCallback] Got personal meeting list success, but room list is null");
            }
        }
        private void AssignArRoomData()
        {
            if(data == null)
            {
                data = new List<AltatroSuperAppPortalModel>();
            }
            // Creates index 0 so that the loop below and the event in the callback can write and
            // read data[0].
            if(data.Count <= 0)
            {
                data.Add(new AltatroSuperAppPortalModel());
            }
            if(personalRoomList != null)
            {
                for(int i = 0; i < personalRoomList.Count; ++i)
                {
                    // Only the first matching room is copied. If no room matches, data[0] keeps
                    // whatever values it already had.
                    if(personalRoomList[i].customScene.StartsWith("ARPersonal"))
                    {
                        data[0].RoomId = personalRoomList[i].roomId;
                        data[0].RoomToken = personalRoomList[i].token;
                        data[0].Password = personalRoomList[i].hostCode;
                        Debug.Log("[AltatroOpenSuperAppPortalUiHelperForArRoom][AssignArRoomData] set room token : " + data[0].RoomToken);
                        break;
                    }
                }
            }
        }
    }
}
