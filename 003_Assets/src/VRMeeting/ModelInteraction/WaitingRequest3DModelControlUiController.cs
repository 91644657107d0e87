/*
 * Runs the window a requester sees while waiting for the owner to answer their control request for
 * the model given to initialize. Cancelling sends the owner a cancel message carrying the local
 * user's id, calls the model's CancelRequestControl, and always hides the window. Update keeps the
 * window in front of the player.
 */
using CommonComponent;
using Gizmo3DDefines;
using UnityEngine;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI;
using VRMeeting.UI;

namespace VRMeeting.ModelInteraction
{
    public class WaitingRequest3DModelControlUiController : MonoBehaviour
    {
        [SerializeField]
        PDSWaitingRequestWindowControlUiView menuView;
        private Gizmo3D.ModelControl modelControl;

        public void initialize(Gizmo3D.ModelControl modelControl)
        {
            this.modelControl = modelControl;

        }

        public void Show(bool inShow)
        {
            Debug.Log("[PDSWaitingRequestWindowControlUiController][Show][Enter] inShow : " + inShow);
            gameObject.SetActive(inShow);
            Debug.Log("[PDSWaitingRequestWindowControlUiController][Show][Leave]");
        }

        public void OnCancelBtnClick()
        {
            Debug.Log("[PDSWaitingRequestWindowControlUiController][OnCancelBtnClick][Enter]");
            if (null != modelControl)
            {
                // The local user's own id goes in as the requester, since this window belongs to
                // the one who asked.
                VRMeetingMultiplayerManager.instance.Send3DModelCancelRequestControlMessage(modelControl.ObjectId, modelControl.modelControlOwner, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                modelControl.CancelRequestControl();
            }
            else
            {
                Debug.LogError("[PDSWaitingRequestWindowControlUiController][OnCancelBtnClick] Parent UI or published data is null");
            }
            // The window is hidden even when no model was set, so it cannot stay open.
            Show(false);
            Debug.Log("[PDSWaitingRequestWindowControlUiController][OnCancelBtnClick][Leave]");
        }

        private void Update()
        {
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform);
        }


    }
}
