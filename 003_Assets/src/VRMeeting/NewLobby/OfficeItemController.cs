using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NewLobby.Events.UI;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// One personal office of the lobby office list: owner name, join button and, in edit mode, a toggle to remove it.
    /// </summary>
    public class OfficeItemController : MonoBehaviour
    {
        /// <summary>
        /// Resetting the tick here stops a reused item from keeping a removal mark left over from
        /// its previous office.
        /// </summary>
        [SerializeField] private TextMeshProUGUI ownerNameText = null;
        [SerializeField] private InteractButton officeInteractButton = null;
        [SerializeField] private BoxCollider boxCollider = null;
        [SerializeField] private GameObject editModeRoot = null;
        [SerializeField] private GameObject toggleOnObj = null;

        private string meetingId = string.Empty;
        private string meetingPassword = string.Empty;
        private string token = string.Empty;
        private string ownerName = string.Empty;
        private bool isEditMode = false;
        private bool isToggle = false;

        public string MeetingId => meetingId;
        public string MeetingPassword => meetingPassword;
        public string Token => token;
        public string OwnerName => ownerName;

        public bool IsToggle
        {
            get { return isToggle; }
            set
            {
                isToggle = value;
                if (toggleOnObj != null)
                {
                    toggleOnObj.SetActive(isToggle);
                }
            }
        }

        public void SetMeetingInfo(string inMeetingId, string inPassword, string inToken, string inOwnerName)
        {
            meetingId = inMeetingId;
            meetingPassword = inPassword;
            token = inToken;
            ownerName = inOwnerName;
            if (ownerNameText != null)
            {
                ownerNameText.text = inOwnerName;
            }
            IsToggle = false;
        }

        public void SetEditModeActive(bool isActive)
        {
            isEditMode = isActive;
            if (editModeRoot != null)
            {
                editModeRoot.SetActive(isActive);
            }
            // Leaving edit mode clears the tick, so no item stays marked once the toggles are
            // hidden.
            if (!isActive)
            {
                IsToggle = false;
            }
        }

        public void SetButtonEnabled(bool enabled)
        {
            if (officeInteractButton != null)
            {
                officeInteractButton.SetBtnEnable(enabled);
            }
        }

        // Only the items inside the visible part of the list can be pointed at.
        public void checkBoundary(BoxCollider edgeCollider)
        {
            if (boxCollider == null || edgeCollider == null)
            {
                return;
            }
            // Bounds are world-space boxes, so an item that only touches the edge still counts as
            // inside.
            boxCollider.enabled = boxCollider.bounds.Intersects(edgeCollider.bounds);
        }

        // Called by the item button: joins the office, or in edit mode ticks it for removal.
        public void OnOfficeClicked()
        {
            if (isEditMode)
            {
                // In edit mode a press only flips the tick: no join request and no telemetry are
                // sent.
                IsToggle = !IsToggle;
                return;
            }

            // The join request goes out first, followed by two telemetry events that both record
            // the Agenda input method.
            EventBus.TriggerEvent(new UI2DRoomIdPasswordConfirmClickEvent(meetingId, meetingPassword));
            EventBus.TriggerEvent(new NewLobbyJoinRoomTelemetry(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda, RoomCategory.General));
            EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda));
        }

        // Takes this office off the user's invited office list on the server.
        public void RemoveOfffice()
        {
            // Without a token there is nothing to send, so the call returns without a request or a
            // callback.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            string removedToken = token;
            WebServiceRoomManagementHelper helper = new WebServiceRoomManagementHelper();
            helper.RemoveRoomFromInvitedOfficeList(removedToken, (AccountBaseResult result) =>
            {
                // Only result code 1 counts as success. Other codes are only logged, and the
                // item's state is left unchanged either way.
                if (result.nResultCode != 1)
                {
                    Debug.LogError("[OfficeItemController][RemoveOfffice] Failed to remove office, code: " + result.nResultCode + " msg: " + result.szMsg);
                }
            });
        }
    }
}
