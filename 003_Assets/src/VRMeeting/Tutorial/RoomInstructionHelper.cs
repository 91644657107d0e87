/*
 * Drives one teleport stop in a room tutorial. OnTeleportEnter shows an instruction card at head
 * height, highlights the controller trigger and hides a related seat object;
 * OnInstructionCardComplete hides the card and restores the seat. Showing the card subscribes
 * OnStopTeleporting to the event bus and hiding it unsubscribes, so the teleport-away check runs
 * only while the card is visible. Four UnityEvents let scene wiring react to show, hide,
 * completion and teleport exit, and each passes this helper. Reset, uninit and info icon calls are
 * forwarded to the InstructionTeleportTarget.
 */
using CommonComponent;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events;
using VRMeeting.Events.TeleportEvents;

namespace VRMeeting.Tutorial
{
    public class RoomInstructionHelper : MonoBehaviour
    {
        [SerializeField]
        string voiceName;

        [SerializeField]
        string voiceNameNonEyra;

        /// <summary>
        /// Returns voiceNameNonEyra when the current headset is not Eyra and that name is set;
        /// otherwise returns voiceName, so an empty non-Eyra entry falls back to the shared name.
        /// </summary>
        public string VoiceName
        {
            get
            {
                if (VRSystem.instance.CurrentHeadSetDevice != VRHeadSetDevice.Eyra && !string.IsNullOrEmpty(voiceNameNonEyra))
                {
                    return voiceNameNonEyra;
                }
                else
                {
                    return voiceName;
                }
            }
        }

        [SerializeField]
        GameObject instructionCard;

        [SerializeField]
        UnityEvent<RoomInstructionHelper> instructionCardShowEvent;

        [SerializeField]
        UnityEvent<RoomInstructionHelper> instructionCardHideEvent;

        [SerializeField]
        UnityEvent<RoomInstructionHelper> instructionCardCompleteEvent;

        [SerializeField]
        UnityEvent<RoomInstructionHelper> instructionTeleportExitEvent;

        [SerializeField]
        InstructionTeleportTarget instructionTeleportTarget;

        [SerializeField]
        GameObject relativeSeat;

        /// <summary>
        /// Looked up from relativeSeat's children on the first SetInstructionEnable call that finds
        /// it; stays null while relativeSeat is unset.
        /// </summary>
        Table.TeleportableSeat relativeTeleportableSeat;

        [SerializeField]
        bool showToolTip;

        /// <summary>
        /// Enabling resets the target, which hides the seat. Disabling uninits, which reactivates
        /// the seat, and the SetActive(false) below then hides it again, so the seat ends hidden in
        /// both cases when it is assigned. The seat's ForceFaceDirection follows bEnable.
        /// </summary>
        public void SetInstructionEnable(bool bEnable)
        {
            Debug.Log("[RoomInstructionHelper][SetInstructionEnable][Enter] bEnable " + bEnable);
            if (bEnable)
            {
                ResetInstruction();
            }
            else
            {
                UnInit();
            }

            if (relativeSeat)
            {
                if (!bEnable)
                {
                    relativeSeat.SetActive(false);
                }

                // The lookup is retried on every call while the component is still missing, so the
                // error below is logged each time.
                if (relativeTeleportableSeat == null)
                {
                    relativeTeleportableSeat = relativeSeat.GetComponentInChildren<Table.TeleportableSeat>();
                }

                if (relativeTeleportableSeat)
                {
                    relativeTeleportableSeat.ForceFaceDirection = bEnable;
                }
                else
                {
                    Debug.LogError("[RoomInstructionHelper][SetInstructionEnable] relativeTeleportableSeat is null");
                }
            }
            Debug.Log("[RoomInstructionHelper][SetInstructionEnable][Leave] bEnable " + bEnable);
        }

        /// <summary>
        /// Also called at completion, so the seat becomes visible again once the instruction is
        /// finished.
        /// </summary>
        public void UnInit()
        {
            instructionTeleportTarget.UnInit();
            if (relativeSeat)
            {
                relativeSeat.SetActive(true);
            }
        }

        public void ResetInstruction()
        {
            instructionTeleportTarget.ResetInstruction();
            if (relativeSeat)
            {
                relativeSeat.SetActive(false);
            }
        }

        public void RefreshInfoIcon(bool isInfoIconEnabled)
        {
            instructionTeleportTarget.RefreshInfoIcon(isInfoIconEnabled);
        }

        public void OnTeleportEnter()
        {
            Debug.Log("[RoomInstructionHelper][OnTeleportEnter][Enter]");
            InvokeShowInstructionCard();
            Debug.Log("[RoomInstructionHelper][OnTeleportEnter][Leave]");
        }

        /// <summary>
        /// The card is shown at this object's position, so the horizontal distance from here to the
        /// HMD tells whether the user has moved away. Example: HMD at (3, 1.6, 0) and this object
        /// at (0, 0, 0) gives (-3, 0, 0) once y is flattened, a distance of 3 &gt; 1, so the card
        /// hides.
        /// </summary>
        private void OnStopTeleporting(StopTeleportingEvent inEvent)
        {
            Debug.Log("[RoomInstructionHelper][OnTeleportExit][Enter]");
            // The handler can still be reached after the card was deactivated by other means, so
            // an inactive card ends the check early.
            if (!instructionCard.activeSelf)
            {
                Debug.LogWarning("[RoomInstructionHelper][OnStopTeleporting][Leave] instructionCard is inactive");
                return;
            }

            Vector3 hmdPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            Vector3 hmdTeleportVector = transform.position - hmdPosition;
            // Zeroing y ignores head height. A user standing directly above the point therefore
            // measures 0, not their eye height.
            hmdTeleportVector.y = 0;
            Debug.Log("[RoomInstructionHelper][OnStopTeleporting] hmdTeleportVector: " + hmdTeleportVector 
                        + " transform.position " + transform.position.ToString()
                        + " hmdPosition " + hmdPosition.ToString());

            // check hmdDistance to avoid check instruction before teleport begin
            float hmdDistance = hmdTeleportVector.magnitude;
            Debug.Log("[RoomInstructionHelper][OnStopTeleporting] hmdDistance: " + hmdDistance);
            // Within 1 m the card stays up, so a stop-teleport event raised while the user is
            // still here leaves the instruction showing.
            if (hmdDistance > 1f)
            {
                ShowInstructionCard(false);
                instructionCardHideEvent.Invoke(this);
            }
            Debug.Log("[RoomInstructionHelper][OnStopTeleporting][Leave]");
        }

        /// <summary>
        /// Hides the seat after the show event, so listeners see the card active before the seat
        /// disappears.
        /// </summary>
        void InvokeShowInstructionCard()
        {
            Debug.Log("[RoomInstructionHelper][InvokeShowInstructionCard][Enter]");
            ShowInstructionCard(true);
            instructionCardShowEvent.Invoke(this);
            if (relativeSeat)
            {
                relativeSeat.SetActive(false);
            }
            Debug.Log("[RoomInstructionHelper][InvokeShowInstructionCard][Leave]");
        }

        public void OnTeleportExit()
        {
            Debug.Log("[RoomInstructionHelper][OnTeleportExit][Enter]");
            instructionTeleportExitEvent.Invoke(this);
            Debug.Log("[RoomInstructionHelper][OnTeleportExit][Leave]");
        }

        /// <summary>
        /// Hiding first also unsubscribes the stop-teleport handler. Listeners then get hide before
        /// complete, and UnInit makes the seat visible again last.
        /// </summary>
        public void OnInstructionCardComplete()
        {
            Debug.Log("[RoomInstructionHelper][OnInstructionCardComplete][Enter]");
            ShowInstructionCard(false);
            instructionCardHideEvent.Invoke(this);
            instructionCardCompleteEvent.Invoke(this);
            UnInit();
            Debug.Log("[RoomInstructionHelper][OnInstructionCardComplete][Leave]");
        }

        /// <summary>
        /// The highlight turns on only when the serialized showToolTip flag is set, and passing
        /// false clears it. Each controller model is skipped if missing, and the hint manager
        /// receives the same flag along with its inverse.
        /// </summary>
        void ShowToolTip(bool bShow)
        {
            bool show = bShow && showToolTip;
            ControllerModel cm = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
            ControllerModel cmr = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
            if (cm != null)
                cm.SetButtonHighlightVisible(ButtonId.TRIGGER, show);
            if (cmr != null)
                cmr.SetButtonHighlightVisible(ButtonId.TRIGGER, show);
            VRMeetingControllerHintManager.instance.ShowHideHintIgnoreDistance(ButtonId.TRIGGER, show, !show);
        }

        void ShowInstructionCard(bool bShow)
        {
            Debug.Log("[RoomInstructionHelper][ShowInstructionCard][Enter] bShow: " + bShow + " " + gameObject.name);
            
            // Ties the stop-teleport subscription to the card's visibility, so OnStopTeleporting
            // is not called while the card is hidden.
            instructionCard.SetActive(bShow);
            if (bShow)
            {
                EventBus.StartListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
            }
            else
            {
                EventBus.StopListeningEvent<StopTeleportingEvent>(OnStopTeleporting);
            }

            ShowToolTip(bShow);

            if (bShow)
            {
                // instructionCard 's height 
                const float panelAngleDegree = 20;
                // Get only height when hmd looking from y top panelCenter
                float heightOffset = Mathf.Tan(panelAngleDegree * Mathf.Deg2Rad);
                // teleport destination height is relative to hmd
                Debug.Log("[RoomInstructionHelper][ShowInstructionCard] StandPoseHmdHeight " + VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight + " heightOffset " + heightOffset);
                // Keeps the card's x and z. Its y is this object's height plus the user's stored
                // standing HMD height minus tan(20°) ≈ 0.364. Example: a base of 0 with HMD height
                // 1.7 gives y ≈ 1.336.
                instructionCard.transform.position = new Vector3(instructionCard.transform.position.x, transform.position.y + VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight - heightOffset, instructionCard.transform.position.z);
            }

            Debug.Log("[RoomInstructionHelper][ShowInstructionCard][Leave] bShow: " + bShow + " " + gameObject.name);
        }
    }
}
