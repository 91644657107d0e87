/*
 * Drives the window in which a model's owner answers another user's request to control a shared 3D
 * model. Call initialize with the model first, then SetRequesterIdAndShowInfo with the requester's
 * id; both buttons depend on these two values. Accepting adds the requester to the model's
 * co-owner list and pushes the change to the transform sync manager and to the server. Only after
 * the server confirms does it send the accept message, raise a status event and ask others to
 * refresh. Rejecting sends a reject message. Update keeps the window in front of the player.
 */
using CommonComponent;
using Gizmo3DDefines;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Events.Gizmo3D;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Multiplayer;
using VRMeeting.UI;
using VRMeeting.Users;

namespace VRMeeting.ModelInteraction
{
    public class Request3DModelControlUiController : MonoBehaviour
    {

        [SerializeField]
        Request3DModelControlUiView menuView;
        private Gizmo3D.ModelControl modelControl;


        /// <summary>
        /// Set by SetRequesterIdAndShowInfo and used by both buttons; it is not cleared after an
        /// answer.
        /// </summary>
        private string requesterId;


        public void initialize(Gizmo3D.ModelControl modelControl)
        {
            this.modelControl = modelControl;


        }


        public void Show(bool inShow)
        {

            gameObject.SetActive(inShow);


        }

        public void SetRequesterIdAndShowInfo(string inRequesterId)
        {
            Debug.Log("[Request3DModelControlUiController][SetRequesterIdAndShowInfo][Enter]");

            // Stored before the lookup, so accept and reject still work when the user cannot be
            // found; only the avatar and name stay unfilled.
            requesterId = inRequesterId;
            Debug.Log("[Request3DModelControlUiController][SetRequesterIdAndShowInfo] requesterId : " + requesterId);
            User exampleServerUser =
                VRMeetingDataManager.instance.UsersData.GetOnlineUser(
                    requesterId);
            if (exampleServerUser != null)
            {
                menuView.LoadAndShowAvatarIcon(exampleServerUser);
                menuView.SetUserName(exampleServerUser.Profile.Name);
            }
            else
            {
                Debug.LogError(
                    "[Request3DModelControlUiController][SetRequesterIdAndShowInfo] Unable to get online user, id : " +
                    requesterId);
            }

            Debug.Log("[Request3DModelControlUiController][SetRequesterIdAndShowInfo][Leave]");

        }


        public void OnAcceptBtnClick()
        {
            Debug.Log("[Request3DModelControlHandler][OnRequestControlAcceptBtnClicked]");


            // Both the model and the requester are needed to build the co-owner entry and the
            // network messages.
            if ( modelControl == null ||string.IsNullOrEmpty(requesterId))
            {
                Debug.LogError("[Request3DModelControlHandler][OnRequestControlAcceptBtnClicked][Leave] beingRequestedControledSharedModel or requesterId is null");
                return;
            }

            if (VRMeetingMultiplayerTransformSyncManager.instance == null)
            {
                Debug.LogError("[Request3DModelControlHandler][OnRequestControlAcceptBtnClicked][Leave] VRMeetingMultiplayerTransformSyncManager is null");
                return;
            }

            
            // Firstly, turn off auto rotate
            if (modelControl.IsAutoRotating)
            {
                // The dialog only informs the user; auto rotation is switched off by the event
                // raised right after it, without waiting for OK.
                VRMeetingDialogManager.instance.OpenDialog(
                    "3dModelDisableAutoRotateDialog",
                    VRMeetingDialogManager.DialogPriority.Info,
                    VRMeetingDialogManager.DialogType.AltatroConfirm,
                    "STRING_MessageMenu_Title_DisableAutoRotate",
                    "STRING_MessageMenu_Message_DisableAutoRotate",
                    "STRING_MessageMenu_Btn_OK",
                     "",
                    OnDisableAutoRotateOkBtnClicked,
                    null,
                    true,
                    false);

                EventBus.TriggerEvent(new SetModelAutoRotateEvent(modelControl.modelControlOwner, modelControl.gameObject, false));
            }

            // Both buttons stay disabled until the server call returns, so the answer cannot be
            // sent twice in the meantime; each callback enables them again.
            menuView.SetAcceptBtnEnable(false);
            menuView.SetCancelBtnEnable(false);

            // AddCoOwnerId skips an id that is already present, so accepting the same requester
            // twice keeps a single entry.
            modelControl.modelCoOwnerData.AddCoOwnerId(requesterId);

            // The second argument tells whether the co-owner list is empty, which after adding a
            // non-empty id is false.
            VRMeetingMultiplayerTransformSyncManager.instance.UpdateCoOwner(
                modelControl.ObjectId.ToString(),
                modelControl.modelCoOwnerData.IsCoOwnerEmpty());

            // The accept message, status event and refresh request go out only from the success
            // callback, after the server has the new co-owner list; on error the window just
            // closes.
            modelControl.UpdateCoOwnerDataToServer(
                (inStr) =>
                {
                    Debug.Log("[Request3DModelControlUiController][OnRequestControlAcceptBtnClicked] UpdateRequesterDataToServer complete");

                    VRMeetingMultiplayerManager.instance.Send3DModelAcceptRequestControlMessage(modelControl.ObjectId, modelControl.modelControlOwner, requesterId);

                    menuView.SetAcceptBtnEnable(true);
                    menuView.SetCancelBtnEnable(true);

                    Show(false);

                    EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(modelControl.ObjectId));

                    VRMeetingMultiplayerManager.instance.SendAskToRefresh3DModelDataMessage();


                },
                (inErr) =>
                {
                    Debug.LogError("[Request3DModelControlUiController][OnRequestControlAcceptBtnClicked] UpdateRequesterDataToServer, Send web request error : " + inErr);
                    menuView.SetAcceptBtnEnable(true);
                    menuView.SetCancelBtnEnable(true);

                    Show(false);
                }
            );

            Debug.Log("[Request3DModelControlUiController][OpenSomeoneRequestControlUi][Leave]");
        }

        /// <summary>
        /// Handler for the dialog's OK button; auto rotation was already stopped when the dialog
        /// opened, so nothing is left to do.
        /// </summary>
        private void OnDisableAutoRotateOkBtnClicked()
        {
            Debug.Log("[Request3DModelControlUiController][OnDisableAutoRotateOkBtnClicked]");
            // no special handling
        }


        public void OnRejectBtnClick()
        {



            Debug.Log("[Request3DModelControlUiController][OnRequestControlRejectBtnClicked][Enter]");

            if (modelControl == null)
            {
                Debug.LogError(
                    "[Request3DModelControlUiController][OnRequestControlRejectBtnClicked][Leave] beingRequestedControledSharedModel is null");
                return;
            }

            var modelOwnerId = modelControl.modelControlOwner;

            // Only the model's owner may reject; for anyone else the call is logged and the window
            // stays open.
            if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id != modelOwnerId)
            {

                Debug.LogError("[Request3DModelControlUiController][OnRequestControlRejectBtnClicked][Leave] owner is not self, ignore it");
                return;
            }


            // A requester who is already a co-owner is not rejected; the case is logged and the
            // window stays open.
            if (modelControl.modelCoOwnerData.HasCoOwnerId(requesterId))
            {
                Debug.LogError("[Request3DModelControlUiController][OnRequestControlRejectBtnClicked] unexpected case: requester is co-owner,"
                    + " model ID : " + modelControl.ObjectId + ", modelOwnerId : " + modelOwnerId + ", requesterId : " + requesterId + ", reason : reject");
            }
            else
            {
                Debug.Log("[Request3DModelControlHandler][OnRequestControlRejectBtnClicked] The requester is NOT co-owner, send reject message");
                // Sent with the fixed reason "reject"; the window closes right away without
                // waiting for a reply.
                VRMeetingMultiplayerManager.instance.Send3DModelRejectRequestControlMessage(modelControl.ObjectId, modelOwnerId, requesterId, "reject");

                Show(false);
            }

            Debug.Log("[Request3DModelControlHandler][OnRequestControlRejectBtnClicked][Leave]");


        }

        /// <summary>
        /// Runs every frame while the window is active, so the window keeps following the player.
        /// </summary>
        private void Update()
        {
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform);
        }

    }
}
