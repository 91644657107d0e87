/*
 * Drives the visitor screen of a personal office, which shows the owner's availability and lets
 * the visitor request entry. On enable it checks the current room: for a non-office room, or when
 * the signed-in account created the room, it hides the UI. Otherwise it fills in the room info,
 * disables the request button and polls for the RTM handler, which arrives through
 * ReturnOfficeRTMGhostHandlerEvent. The handler's property and channel events then update the
 * status, loading circle and request button. OnDisable removes every subscription and stops the
 * polling.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;
using VRMeeting.Events.FileLoad;
using VRMeeting.Events.PersonalOffice;
using VRMeeting.Menu;
using VRMeeting.PlatformBackend;
using VRMeeting.Users;
using VRMeeting.Utils;

using UnityEngine.UI;
using VRMeeting.AgoraRtm;
using System;
using System.ComponentModel;
using VRMeeting.Events;
using VRMeeting.Events.PersonalOfficeFlow;

namespace VRMeeting.NoneVR.UICanvas
{
    public class RTMPersonalOfficeStateCanvasController : ViewerModeCanvasController
    {
        private RTMPersonalOfficeStateCanvasView canvasView;
        [SerializeField]
        private GameObject selfieObject;
        [SerializeField]
        private Texture2D defaultAvatarIcon;
        private WaitForSeconds waitSecond = new WaitForSeconds(0.1f);
        /// <summary>
        /// Stored so OnDisable can stop the exact coroutine instance that OnEnable started.
        /// </summary>
        IEnumerator checkRTMCoroutine = null;

        /// <summary>
        /// Also assigns this screen's UI id and clears any leftover error text each time the view
        /// is set.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            canvasView = view as RTMPersonalOfficeStateCanvasView;
            uiId = (int)NoneVRUI.UIId.PersonalOfficeRtm;
            canvasView.SetErrorMessage("");
        }

        protected override void CreateMenuModel()
        {
        }

        private VRMeeting.AgoraRtm.SyncRTMUserInviteHandler rtmHandler;

        void Start()
        {
        }

        private void SetUserNameAndImage()
        {
            User self = VRMeetingDataManager.instance.UsersData.Me;
            canvasView.SetUserNameText(self.Profile.Name);
            canvasView.SetupAvatarTexture(self, defaultAvatarIcon);
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<ReturnOfficeRTMGhostHandlerEvent>(OnReturnOfficeRTMGhostHandlerEvent);

            canvasView.OnLanguageChange();

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                // The room's creator gets no visitor UI, and the early return means no polling
                // coroutine is started.
                if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                {
                    this.SetUiVisible(false);
                    return;
                }
                this.SetUiVisible(true);

                string ownerName = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ownerName;
                string roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                string guestCode = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.guestCode;
                canvasView.SetRoomInfo(ownerName, roomId, guestCode);
                // The button stays disabled and the status stays Unknown until the handler
                // reports; only HandleRequestButtonInteractable turns the button back on.
                canvasView.SetRequestButtonInteractable(false);
                canvasView.SetErrorMessage("");
                canvasView.SetRoomStatus(PersonalOfficeRoomStatus.Unknown);
                canvasView.SetLoadingCircleVisible(true);

                checkRTMCoroutine = CheckRTMGhostHandlerCoroutine();
                StartCoroutine(checkRTMCoroutine);
            }
            else
            {
                SetUiVisible(false);
            }

        }

        private void OnDisable()
        {
            // Handler events are removed before the reference is dropped, so the old handler
            // cannot call into this disabled component.
            EventBus.StopListeningEvent<ReturnOfficeRTMGhostHandlerEvent>(OnReturnOfficeRTMGhostHandlerEvent);
            UnsubscribeRtmHandler();
            rtmHandler = null;

            if (checkRTMCoroutine != null)
            {
                StopCoroutine(checkRTMCoroutine);
                checkRTMCoroutine = null;
            }
        }

        private IEnumerator DelayControlSyncLogoCoroutine(bool isUiVisible)
        {
            // NOTE: Skip a frame to make sure CurrentStateId was changed correctly.
            yield return null;

            // When hiding, nothing further happens, and the message text and center logo are left
            // as they were.
            if (isUiVisible)
            {
                VRMeeting2DMenuManager.instance.SetMsgTextEmpty(true);
                VRMeeting2DMenuManager.instance.ShowCenterLogo(false);
            }
        }

        private IEnumerator CheckRTMGhostHandlerCoroutine()
        {
            // The do-while waits 0.1 s before each request, including the first. There is no
            // attempt limit: polling ends only once OnReturnOfficeRTMGhostHandlerEvent sets
            // rtmHandler, or when OnDisable stops the coroutine.
            do
            {
                yield return waitSecond;
                EventBus.TriggerEvent<RetrieveOfficeRTMGhostHandlerEvent>(new RetrieveOfficeRTMGhostHandlerEvent());
            } while (rtmHandler == null);

            // Shows the status the handler holds when it arrives; later changes come only through
            // OnPropertyChanged.
            HandleOwnerStatus(rtmHandler.OwnerStatus);
        }

        private void SetUiVisible(bool value)
        {
            SetUiRootActive(value);
            StartCoroutine(DelayControlSyncLogoCoroutine(value));
        }


        /// <summary>
        /// Maps the RTM owner status to the room status one to one; any value outside the five
        /// listed cases stays Unknown.
        /// </summary>
        private void HandleOwnerStatus(OwnerStatus rtmOwnerStatus)
        {
            PersonalOfficeRoomStatus status = PersonalOfficeRoomStatus.Unknown;
            switch (rtmOwnerStatus)
            {
                case OwnerStatus.Online:
                    status = PersonalOfficeRoomStatus.Available;
                    break;
                case OwnerStatus.Busy:
                    status = PersonalOfficeRoomStatus.Busy;
                    break;
                case OwnerStatus.DoNotDisturb:
                    status = PersonalOfficeRoomStatus.DoNotDisturb;
                    break;
                case OwnerStatus.Offline:
                    status = PersonalOfficeRoomStatus.Offline;
                    break;
                case OwnerStatus.Unknown:
                    status = PersonalOfficeRoomStatus.Unknown;
                    break;
            }
            canvasView.SetRoomStatus(status);
        }

        public void OnRequestButtonClick()
        {
            Debug.Log("[RTMPersonalOfficeStateCanvasController::OnRequestButtonClick]");
            canvasView.SetErrorMessage("");
            EventBus.TriggerEvent<PersonalOfficePrepareSendRequestEvent>(new PersonalOfficePrepareSendRequestEvent());
        }

        public void OnBackButtonClick()
        {
            Debug.Log("[RTMPersonalOfficeStateCanvasController::OnBackButtonClick]");
            EventBus.TriggerEvent<PersonalOfficePrepareBackEvent>(new PersonalOfficePrepareBackEvent());
        }

        private void OnReturnOfficeRTMGhostHandlerEvent(ReturnOfficeRTMGhostHandlerEvent theEvent)
        {
            Debug.Log("[RTMPersonalOfficeStateCanvasController::OnReturnOfficeRTMGhostHandlerEvent]");
            // Detaches from any previous handler first, so receiving this event again neither
            // subscribes twice nor leaves the old handler attached.
            UnsubscribeRtmHandler();
            rtmHandler = theEvent.rtmHandler;
            rtmHandler.PropertyChanged += OnPropertyChanged;
            rtmHandler.OnJoinedChannelSuccess += OnJoinChannelSuccess;
            rtmHandler.OnJoinedChannelFail += OnJoinChannelFail;
            rtmHandler.OnOwnerAccepted += OnOwnerAccepted;
            rtmHandler.OnOwnerCanceledOrFail += OnOwnerCanceled;
        }

        private void UnsubscribeRtmHandler()
        {
            if (rtmHandler == null)
            {
                return;
            }
            rtmHandler.PropertyChanged -= OnPropertyChanged;
            rtmHandler.OnJoinedChannelSuccess -= OnJoinChannelSuccess;
            rtmHandler.OnJoinedChannelFail -= OnJoinChannelFail;
            rtmHandler.OnOwnerAccepted -= OnOwnerAccepted;
            rtmHandler.OnOwnerCanceledOrFail -= OnOwnerCanceled;
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs evt)
        {
            // Property names are matched as plain strings. An owner-status change also ends
            // loading, while a user-count change only re-evaluates the request button.
            if (evt.PropertyName == "OwnerStatus")
            {
                canvasView.SetLoadingCircleVisible(false);
                HandleOwnerStatus(rtmHandler.OwnerStatus);
                HandleRequestButtonInteractable();
            }
            else if (evt.PropertyName == "CurUsers")
            {
                HandleRequestButtonInteractable();
            }
        }

        void OnJoinChannelSuccess(object sender, EventArgs args)
        {
            Debug.Log("VRMeetingRTMPersonalOfficeState::OnJoinChannelSuccess");
            canvasView.SetLoadingCircleVisible(false);
            HandleOwnerStatus(rtmHandler.OwnerStatus);
            HandleRequestButtonInteractable();
        }

        /// <summary>
        /// On failure only the spinner is hidden; the status and the disabled request button stay
        /// as they were.
        /// </summary>
        void OnJoinChannelFail(object sender, EventArgs args)
        {
            canvasView.SetLoadingCircleVisible(false);
        }

        void OnOwnerAccepted(object sender, string content)
        {
        }

        void OnOwnerCanceled(object sender, VRMeeting.AgoraRtm.DenyResponse reason)
        {
        }

        /// <summary>
        /// The request button is enabled only when the room is not full and the owner is Online or
        /// Busy. Example: with MaxUsers 4 and CurUsers 4, the full-room error shows and the button
        /// is disabled. With CurUsers 3 and the owner Busy, there is no error and the button is
        /// enabled. With CurUsers 3 and the owner DoNotDisturb, there is no error text but the
        /// button stays disabled.
        /// </summary>
        private void HandleRequestButtonInteractable()
        {
            // Without a handler, neither the error text nor the button changes.
            if (rtmHandler == null)
            {
                return;
            }

            bool isErrorHappened = false;
            if (rtmHandler.CurUsers >= rtmHandler.MaxUsers)
            {
                isErrorHappened = true;
                canvasView.SetErrorMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ErrorHandling_PersonalOffice_RoomisFull"));
            }
            else
            {
                canvasView.SetErrorMessage("");
            }

            bool isRoomAvailable = false;
            if (rtmHandler.OwnerStatus == OwnerStatus.Online || rtmHandler.OwnerStatus == OwnerStatus.Busy)
            {
                isRoomAvailable = true;
            }

            if (!isErrorHappened && isRoomAvailable)
            {
                canvasView.SetRequestButtonInteractable(true);
            }
            else
            {
                canvasView.SetRequestButtonInteractable(false);
            }
        }
    }
}
