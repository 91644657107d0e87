/*
 * Handles the buttons on the lobby landing screen and leaves the current file room. It leaves when
 * room loading is cancelled or when the application quits while in a room. Button clicks arrive as
 * NewLobbyBtnClickedEvent over EventBus while the object is enabled. Leaving notifies the storage
 * server with the session token and then clears the local session data.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.SavedData;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.Multiplayer.Events;
using VRMeeting.Session;
using VRMeeting.Menu.Landing;
using VRMeeting.Profile;

namespace VRMeeting.NewLobby
{
    public class NewLobbyLandingController : MenuController
    {
        private NewLobbyLandingView newLobbyLandingView;

        protected override void SetMenuView(MenuView view)
        {
            this.newLobbyLandingView = view as NewLobbyLandingView;
        }

        protected override void CreateMenuModel()
        {
            //NothingToDo
        }

        /// <summary>
        /// OnDisable removes these listeners again, so a disabled landing menu ignores button
        /// events.
        /// </summary>
        private void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            EventBus.StartListeningEvent<NewLobbyBtnClickedEvent>(OnNewlobbyBtnClicked);
            EventBus.StartListeningEvent<NewLobbyInitialUIEvent>(OnNewlobbyInitialUI);
        }


        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            EventBus.StopListeningEvent<NewLobbyBtnClickedEvent>(OnNewlobbyBtnClicked);
            EventBus.StopListeningEvent<NewLobbyInitialUIEvent>(OnNewlobbyInitialUI);
        }

        private void OnLoadPersonalData(bool value)
        {
            if (value)
            {
                var language = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage;
                SmartLocalization.LanguageManager.Instance.ChangeLanguage(language);
                EventBus.TriggerEvent(new LanguageChangeEvent(language));
            }
        }

        private void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
        }

        /// <summary>
        /// Button types other than the two handled here are ignored.
        /// </summary>
        private void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.CancelRoomLoadingBtn:
                    LeaveRoom();
                    break;
                case NewLobbyLandingBtnType.UpsellBtn:
                    // The button's current status is passed to the view unchanged.
                    newLobbyLandingView.OnReceiveUpsellBtnClicked(theEvent.currentBtnStatus);
                    break;
            }
        }

        /// <summary>
        /// The room is left only when the multiplayer manager exists and reports being in a room,
        /// so quitting outside a room sends no request.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance != null && VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.IsInRoom())
            {
                LeaveRoom();
            }
        }

        /// <summary>
        /// InformStorageServerLeaveRoom reads the token from the session data, so the request is
        /// built before ClearSessionData runs.
        /// </summary>
        private void LeaveRoom()
        {
            InformStorageServerLeaveRoom();
            VRMeetingDataManager.instance.SessionData.ClearSessionData();
        }

        private void InformStorageServerLeaveRoom()
        {
            // The request carries the session token and the full client version. No result is
            // handled here.
            var webServiceHelper = new VrMeetingWebServiceHelper();
            var leaveContentRoomData = new LeaveContentRoomData();
            leaveContentRoomData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            leaveContentRoomData.version = Version.GetFullVersion();
            webServiceHelper.LeaveFileRoomRequest(leaveContentRoomData);
        }
    }
}
