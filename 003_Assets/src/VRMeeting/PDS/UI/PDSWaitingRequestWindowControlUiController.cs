/*
 * Panel for a user waiting on their own request to control someone else's published window; it
 * offers a cancel button. While the panel is enabled, it listens for changes to the meeting room's
 * permanent status. Cancelling sends a cancel message carrying the window guid, the owner id and
 * the local user id, switches the status bar back to its request-control button, and hides. When
 * the permanent status changes, the same cancel runs on its own if the current room now has
 * permanent public windows.
 */
using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Multiplayer;

namespace VRMeeting.PDS.UI
{
    public class PDSWaitingRequestWindowControlUiController : MonoBehaviour
    {
        #region UI Variables
        [SerializeField]
        private PDSWaitingRequestWindowControlUiView menuView;

        #endregion

        #region Public Variables
        #endregion

        #region Private Variables
        /// <summary>
        /// Set through SetParentUiRef. CheckAutoCancelByPermanent reads it without a null check, so
        /// it must be set before a status event arrives.
        /// </summary>
        private PDSUiStackObj parentUi;
        #endregion

        #region Start & Destroy

        /// <summary>
        /// The subscription lasts exactly as long as the panel is enabled. Show(false) deactivates
        /// the GameObject, so hiding the panel also stops listening.
        /// </summary>
        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(this.OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.Multiplayer.VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(this.OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);
        }
        #endregion

        #region Update & FixedUpdate
        #endregion

        public void SetParentUiRef(PDSUiStackObj inUi)
        {
            this.parentUi = inUi;
        }

        public void Show(bool inShow)
        {
            Debug.Log("[PDSWaitingRequestWindowControlUiController][Show][Enter] inShow : " + inShow);
            this.gameObject.SetActive(inShow);
            Debug.Log("[PDSWaitingRequestWindowControlUiController][Show][Leave]");
        }

        public void OnCancelBtnClick()
        {
            Debug.Log("[PDSWaitingRequestWindowControlUiController][OnCancelBtnClick][Enter]");
            // If the parent or its published data is missing, no message is sent and the button
            // state is left as it is, but the panel still hides below.
            if(null != this.parentUi && null != this.parentUi.MyPublishedContentWindowData)
            {
                VRMeetingMultiplayerManager.instance.SendPDSCancelRequestControlContentWindowMessage(this.parentUi.MyPublishedContentWindowData.guid, this.parentUi.MyPublishedContentWindowData.ownerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                this.parentUi.StatusBar.StatusBarView.SwitchToRequestControlBtn();
            }
            else
            {
                Debug.LogError("[PDSWaitingRequestWindowControlUiController][OnCancelBtnClick] Parent UI or published data is null");
            }
            Show(false);
            Debug.Log("[PDSWaitingRequestWindowControlUiController][OnCancelBtnClick][Leave]");
        }

        /// <summary>
        /// The event's permanent flag is only logged; the decision re-reads the session's current
        /// file-room data.
        /// </summary>
        private void OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent(Events.Multiplayer.VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent inEvent)
        {
            Debug.Log("[PDSWaitingRequestWindowControlUiController][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Enter] permanent : " + inEvent.permanent);
            CheckAutoCancelByPermanent();
            Debug.Log("[PDSWaitingRequestWindowControlUiController][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Leave]");
        }

        /// <summary>
        /// Both personal-office branches set the flag to true, so a cancel happens whenever
        /// permanentPublicWindows is true. tempWinType and isPersonalOffice only appear in the log.
        /// Example: permanent true means auto-cancel; permanent false means nothing happens.
        /// </summary>
        private void CheckAutoCancelByPermanent()
        {
            Debug.Log("[PDSWaitingRequestWindowControlUiController][CheckAutoCancelByPermanent][Enter]");
            string tempWinType = this.parentUi.MyPublishedContentWindowData.contentType.ToLower();
            bool tempIsPermanent = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows;
            bool tempIsPersonalOffice = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice;
            Debug.Log("[PDSWaitingRequestWindowControlUiController][CheckAutoCancelByPermanent] tempWinType : " + tempWinType + ", tempIsPermanent : " + tempIsPermanent + ", tempIsPersonalOffice : " + tempIsPersonalOffice);
            bool tempNeedCancelRequest = false;
            if(tempIsPermanent)
            {
                if(tempIsPersonalOffice)
                {
                    tempNeedCancelRequest = true;
                }
                else
                {
                    tempNeedCancelRequest = true;
                }
            }
            Debug.Log("[PDSWaitingRequestWindowControlUiController][CheckAutoCancelByPermanent] tempNeedCancelRequest : " + tempNeedCancelRequest);
            if(tempNeedCancelRequest)
            {
                // Runs the full cancel path, including Show(false), which disables this object and
                // so removes the event subscription.
                OnCancelBtnClick();
            }
            Debug.Log("[PDSWaitingRequestWindowControlUiController][CheckAutoCancelByPermanent][Leave]");
        }
    }
}
