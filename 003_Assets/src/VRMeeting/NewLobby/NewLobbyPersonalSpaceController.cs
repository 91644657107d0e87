/*
 * Keeps the lobby's personal space button in step with other lobby actions and opens the personal
 * space prepage. It applies the same dim, restore and hide rules as the personal office button,
 * but for a smaller set of lobby button types. A successful room join hides the button unless the
 * prepage is open. Clicking the button only raises LobbyPersonalSpaceBtn, and the handler for that
 * type hides the button and marks the prepage as open. When the forced personal-space flags are
 * set, initial UI opens the prepage one frame later with RTSP streaming turned off.
 */
using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NewLobby.Events.UI;

namespace VRMeeting.NewLobby
{
    public class NewLobbyPersonalSpaceController : NewLobbyBaseController
    {
        [SerializeField] private GameObject personalSpaceRoot;
        [SerializeField] private CanvasGroup personalSpaceCanvasGroup;
        [SerializeField] private InteractButton personalSpaceBtn;
        /// <summary>
        /// True from LobbyPersonalSpaceBtn until CancelSelectPersonalSpaceBtn; while it is set, a
        /// completed join does not hide the root.
        /// </summary>
        private bool isInPersonalSpacePrepagePage = false;


        protected override void OnEnabled()
        {
            EventBus.StartListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnJoinRoomComplete);
            EventBus.StartListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StartListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
        }



        protected override void OnDisabled()
        {
            EventBus.StopListeningEvent<NewLobbyJoinRoomCompleteEvent>(OnJoinRoomComplete);
            EventBus.StopListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StopListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
        }

        /// <summary>
        /// Button types without a case here, such as SelfOfficeBtnClicked or the office list
        /// buttons, fall through to default and leave this button unchanged.
        /// </summary>
        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.LoginRoomBtn:
                    if (theEvent.currentBtnStatus)
                    {
                        personalSpaceCanvasGroup.alpha = 1f;
                        personalSpaceBtn.SetBtnEnable(true);
                    }
                    else
                    {
                        personalSpaceCanvasGroup.alpha = 0.5f;
                        personalSpaceBtn.SetBtnEnable(false);
                    }
                    break;
                case NewLobbyLandingBtnType.StartMeetingBtn:
                case NewLobbyLandingBtnType.CreateMeetingStartDateBtn:
                case NewLobbyLandingBtnType.UpsellBtn:
                    break;
                // This is the button type that OnJoinPersonalSpaceBtnClicked raises, so a click
                // hides this button and enters the prepage state.
                case NewLobbyLandingBtnType.LobbyPersonalSpaceBtn:
                    personalSpaceRoot.SetActive(false);
                    isInPersonalSpacePrepagePage = true;
                    break;
                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                case NewLobbyLandingBtnType.CreateMeetingCancelBtn:
                case NewLobbyLandingBtnType.RecurrentDevBtn:
                    personalSpaceRoot.SetActive(true);
                    personalSpaceCanvasGroup.alpha = 1f;
                    personalSpaceBtn.SetBtnEnable(true);
                    break;
                // This is the only case that clears the prepage flag, which lets later successful
                // joins hide the button again.
                case NewLobbyLandingBtnType.CancelSelectPersonalSpaceBtn:
                    personalSpaceRoot.SetActive(true);
                    isInPersonalSpacePrepagePage = false;
                    personalSpaceCanvasGroup.alpha = 1f;
                    personalSpaceBtn.SetBtnEnable(true);
                    break;
                case NewLobbyLandingBtnType.EnterPersonalSpaceBtn:
                    break;
                case NewLobbyLandingBtnType.CreateMeetingBtn:
                    personalSpaceRoot.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
            personalSpaceCanvasGroup.alpha = 1f;
            personalSpaceRoot.SetActive(true);
            personalSpaceBtn.SetBtnEnable(true);

            // Unlike the office controller, this check does not look at WaitState, so the flags
            // start the auto-join on every initial UI event.
            if (ExtendArgumentUtils.BForceJoinPersonalSpace || ExtendArgumentUtils.BForceJoinPersonalSpaceASAP)
            {
                StartCoroutine(AutoJoinPersonalSpace());
            }
        }

        private void On2DUIConfirmClicked(UI2DRoomIdPasswordConfirmClickEvent nowEvent)
        {
            personalSpaceCanvasGroup.alpha = 0.5f;
            personalSpaceBtn.SetBtnEnable(false);
        }

        private void OnRecurrentMeetingConfirmClicked(RecurrentMeetingClickedConfirmEvent nowEvent)
        {
            personalSpaceCanvasGroup.alpha = 0.5f;
            personalSpaceBtn.SetBtnEnable(false);
        }

        private void OnJoinRoomComplete(NewLobbyJoinRoomCompleteEvent theEvent)
        {
            // If in personal space prepage, we won't hode the personal space btn.
            if (isInPersonalSpacePrepagePage)
            {
                return;
            }
            // A failed join leaves the button as it is.
            if (theEvent.isSuccess)
            {
                personalSpaceRoot.SetActive(false);
            }
        }

        public void OnJoinPersonalSpaceBtnClicked()
        {
            // The status is false, but the LobbyPersonalSpaceBtn case does not read the status
            // flag.
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.LobbyPersonalSpaceBtn, false));
        }

        private IEnumerator AutoJoinPersonalSpace()
        {
            // StartCoroutine runs up to this yield at once and resumes on the next frame, so the
            // prepage event is raised after OnNewlobbyInitialUI has returned.
            yield return null;
            // Streaming is switched off before the prepage event is raised.
            VRMeetingDebugManager.instance.UseRtspStreaming = false;
            OnJoinPersonalSpaceBtnClicked();
        }
    }
}
