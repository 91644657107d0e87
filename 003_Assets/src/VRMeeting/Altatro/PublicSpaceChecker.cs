/*
 * Looks up public-space data for a space token and passes the parsed PublicMeetingRoomData to
 * dataCallback. publicRoomData is assigned only from a successful response. So on the skip paths
 * (an empty spaceId or a dynamic space) and on request failure, the caller receives its default
 * value, null. Only non-dynamic spaces are queried, each through a new
 * VrMeetingWebServiceHelperForPublicSpace.
 */
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro
{
    internal class PublicSpaceChecker
    {
        static readonly string TAG = VfbDataRequestHelper.TAG + "::PublicSpaceChecker";

        System.Action<PublicMeetingRoom.PublicMeetingRoomData> dataCallback;
        PublicMeetingRoom.PublicMeetingRoomData publicRoomData;

        public PublicSpaceChecker(string spaceId, System.Action<PublicMeetingRoom.PublicMeetingRoomData> dataCallback)
        {
            //Skip
            if (string.IsNullOrEmpty(spaceId))
            {
                Debug.Log($"[{TAG}] Skip if spaceId is null or empty");
                // publicRoomData has not been set yet, so this passes null.
                dataCallback.Invoke(publicRoomData);
                return;
            }

            //Skip
            bool isDynamicSpace = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(spaceId);
            if (isDynamicSpace)
            {
                Debug.Log($"[{TAG}] Skip if is dynamic space");
                dataCallback.Invoke(publicRoomData);
                return;
            }

            this.dataCallback = dataCallback;
            RetrievePublicSpaceByTokenInputData inputData = new RetrievePublicSpaceByTokenInputData();
            // The space id is sent as the room token, because the lookup is keyed by token.
            inputData.roomToken = spaceId;

            VrMeetingWebServiceHelperForPublicSpace helper = new VrMeetingWebServiceHelperForPublicSpace();
            helper.RetrievePublicSpaceByTokenRequest(inputData, OnRetrievePublicSpaceByTokenRequestComplete, OnRetrievePublicSpaceByTokenRequestFailed);
        }

        void OnRetrievePublicSpaceByTokenRequestComplete(string inStr)
        {
            Debug.Log($"[{TAG}::OnRetrievePublicSpaceByTokenRequestComplete]");
            // The response is parsed with JsonUtility, so any response fields that do not match
            // the data class are ignored.
            publicRoomData = JsonUtility.FromJson<PublicMeetingRoom.PublicMeetingRoomData>(inStr);
            dataCallback.Invoke(publicRoomData);
        }

        void OnRetrievePublicSpaceByTokenRequestFailed(string inErr)
        {
            Debug.LogWarning($"[{TAG}::OnRetrievePublicSpaceByTokenRequestFailed] inErr : {inErr}");
            dataCallback.Invoke(publicRoomData);
        }
    }
}
