/*
 * Controls the confirmation dialog for removing all participants. Opening raises the popup-open
 * event. Confirming sends a telemetry event and the kick-all-guests event, then closes the dialog
 * and raises the popup-close event, and cancelling only closes and raises popup-close. Every close
 * path that follows an open therefore ends with the matching close event.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelRemoveParticipantDialogController : MonoBehaviour
    {
        #region Private
        [SerializeField]
        private PDSPanelRemoveParticipantDialogView dialogView;
        #endregion

        #region Public methods

        /// <summary>
        /// Activates this object if needed and starts with the dialog closed.
        /// </summary>
        public void Initialize()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            dialogView.CloseDialog();
        }

        public void OnOpenDialogBtnClick()
        {
            dialogView.OpenDialog();
            EventBus.TriggerEvent(new PDSHostControlOpenPopupDialogEvent());
        }

        public void OnRemoveAllConfirmBtnClick()
        {
            // Telemetry is raised before the kick request, and the dialog closes only after both
            // events have been triggered.
            EventBus.TriggerEvent(new TelemetryHostControlEvent("Remove all", ""));
            EventBus.TriggerEvent(new HostControlUiTriggerKickAllGuestsEvent());

            dialogView.CloseDialog();
            EventBus.TriggerEvent(new PDSHostControlClosePopupDialogEvent());
        }

        public void OnRemoveAllCancelBtnClick()
        {
            dialogView.CloseDialog();
            EventBus.TriggerEvent(new PDSHostControlClosePopupDialogEvent());
        }
        #endregion
    }
}
