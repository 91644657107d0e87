using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Data;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.Altatro.Portal
{
    // The super app portal opened in the room: it leads to another room and, when entered, checks the room's
    // user limit and leaves the current room for it.
    public class AltatroSuperAppPortalController : MonoBehaviour
    {
        [SerializeField]
        private float autoCloseSeconds = 60f;

        private AltatroSuperAppPortalModel portalData;
        private DynamicSessionData sessionData;
        private bool isAutoTransit = false;
        private string webGuid = "";
        private bool isClosing = false;
        private bool isTransiting = false;
        private Coroutine autoCloseCoroutine = null;

        public AltatroSuperAppPortalModel PortalData { get { return portalData; } }
        public DynamicSessionData SessionData { get { return sessionData; } }
        public bool IsAutoTransit { get { return isAutoTransit; } }
        public bool IsClosing { get { return isClosing; } }
        // Guid of the portal on the server, when the portal is shared with the room.
        public string WebGuid { get { return webGuid; } }
        public string TelemetryIndex { get; set; }
        // Scene of the target room, to be downloaded before going through the portal.
        public string DownloadSceneKey { get { return null == portalData ? "" : portalData.sceneKey; } }

        public AltatroSuperAppPortalModel GetData()
        {
            return portalData;
        }

        /// <summary>
        /// Resets the closing, transit and server guid state, so a reused portal starts fresh. Auto
        /// transit skips the close countdown and goes straight to the room check.
        /// </summary>
        public void SetupData(AltatroSuperAppPortalModel inData, bool inIsAutoTransit, DynamicSessionData inSessionData)
        {
            Debug.Log("[AltatroSuperAppPortalController][SetupData] auto transit : " + inIsAutoTransit);
            portalData = inData;
            sessionData = inSessionData;
            isAutoTransit = inIsAutoTransit;
            isClosing = false;
            isTransiting = false;
            webGuid = "";

            // A zero OpenOnPosition means keep the current placement, so a portal cannot be asked
            // to open exactly at the world origin.
            if (null != inData && inData.OpenOnPosition != Vector3.zero)
            {
                transform.position = inData.OpenOnPosition;
                transform.rotation = Quaternion.Euler(inData.OpenOnRotation);
            }

            if (isAutoTransit)
            {
                CheckCcuThenTransitToOtherRoom();
            }
            else
            {
                StartCountDownAutoClose();
            }
        }

        public void SetServerData(AltatroSuperAppPortalServerData inData)
        {
            // Null server data leaves the current guid as it is.
            if (null == inData)
            {
                return;
            }
            webGuid = inData.guid;
        }

        /// <summary>
        /// IsClosing is true only while SetActive(false) runs, so OnDisable handlers can tell a
        /// close from any other deactivation.
        /// </summary>
        public void Close()
        {
            Debug.Log("[AltatroSuperAppPortalController][Close]");
            isClosing = true;
            StopCountDownAutoClose();
            gameObject.SetActive(false);
            isClosing = false;
        }

        public void StartCountDownAutoClose()
        {
            StopCountDownAutoClose();
            // StartCoroutine cannot run on an inactive object, so no countdown starts then.
            if (gameObject.activeInHierarchy)
            {
                autoCloseCoroutine = StartCoroutine(CountDownAutoClose());
            }
        }

        public void StopCountDownAutoClose()
        {
            if (null != autoCloseCoroutine)
            {
                StopCoroutine(autoCloseCoroutine);
                autoCloseCoroutine = null;
            }
        }

        private IEnumerator CountDownAutoClose()
        {
            yield return new WaitForSeconds(autoCloseSeconds);
            // The finished handle is dropped first so Close does not try to stop it.
            autoCloseCoroutine = null;
            // A portal that is already transiting is left open.
            if (!isTransiting)
            {
                Close();
            }
        }

        // Goes through the portal unless the target room is full.
        public void CheckCcuThenTransitToOtherRoom()
        {
            if (null == portalData || isTransiting)
            {
                return;
            }
            // The countdown stays stopped during the check; only a full room restarts it.
            StopCountDownAutoClose();
            // Without a token there is nothing to check, so the portal goes at once.
            if (string.IsNullOrEmpty(portalData.RoomToken))
            {
                TransitToOtherRoom();
                return;
            }
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.IsSpaceCCUFull(portalData.RoomToken,
                (bool inIsFull) =>
                {
                    if (inIsFull)
                    {
                        Debug.Log("[AltatroSuperAppPortalController][CheckCcuThenTransitToOtherRoom] The room is full");
                        StartCountDownAutoClose();
                        return;
                    }
                    TransitToOtherRoom();
                },
                (ErrorResponse inErr) =>
                {
                    // A failed check still goes through, as if the room were not full.
                    Debug.LogError("[AltatroSuperAppPortalController][CheckCcuThenTransitToOtherRoom] Check ccu failed : " + (null == inErr ? "" : inErr.Msg));
                    TransitToOtherRoom();
                });
        }

        private void TransitToOtherRoom()
        {
            Debug.Log("[AltatroSuperAppPortalController][TransitToOtherRoom] room : " + portalData.RoomToken);
            // Only SetupData clears this, so from here on further checks and the auto close do
            // nothing.
            isTransiting = true;
            VRMeetingRoomToRoomManager tempRoomToRoom = ManagerComponent<VRMeetingRoomToRoomManager>.Instance;
            // The target room is stored before the leave events are raised.
            tempRoomToRoom.IsRoomToRoom = true;
            tempRoomToRoom.Token = portalData.RoomToken;
            tempRoomToRoom.RoomId = portalData.RoomId;
            tempRoomToRoom.Password = portalData.Password;
            EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.Portal));
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
        }
    }
}
