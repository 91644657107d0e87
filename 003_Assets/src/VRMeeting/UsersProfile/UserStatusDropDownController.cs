/*
 * Drives the local user's status drop-down: a header showing the current status label and icon,
 * and a list of status items that opens and closes. It reads the current status from the user data
 * on enable and from LocalUserStatusChangedEvent afterwards, and it refreshes all texts when the
 * language setting changes. Picking an item closes the list, stores the new status through the
 * user data and notifies StatusChangedCallback. Event subscriptions last from OnEnable to
 * OnDisable, while item click handlers are attached once in Start.
 */
using CommonComponent;
using SmartLocalization;
using System;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Users;

namespace VRMeeting.UsersProfile
{
    public class UserStatusDropDownController : MonoBehaviour
    {
        [SerializeField] private UserStatusDropDownView view;
        [SerializeField] private UserStatusItemController[] statusItemArray;

        /// <summary>
        /// The last known local status, which drives the header text and icon.
        /// </summary>
        private UserStatus userStatus;
        /// <summary>
        /// The open state of the list; OnDropDownClick is the only place that flips it.
        /// </summary>
        private bool isDropDownOpen = false;

        private Action<UserStatus> onStatusChangedCallback;

        public Action<UserStatus> StatusChangedCallback
        {
            get { return onStatusChangedCallback; }
            set { onStatusChangedCallback = value; }
        }

        void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StartListeningEvent<LocalUserStatusChangedEvent>(OnUserStatusChanged);

            userStatus = VRMeetingDataManager.instance.UsersData.Me.Status;

            UpdateStatusIcon();
            UpdateStatusTextColor(userStatus);
            UpdateAllTexts();
            // Shows the list closed each time the component is re-enabled.
            Close();
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StopListeningEvent<LocalUserStatusChangedEvent>(OnUserStatusChanged);
        }

        void Start()
        {
            foreach(UserStatusItemController controller in statusItemArray)
            {
                // Every item reports its configured status to OnStatusBtnClick.
                controller.OnBtnClickAction = OnStatusBtnClick;
            }
        }

        public bool IsOpened()
        {
            return isDropDownOpen;
        }

        public void Close()
        {
            // Toggling only when the list is open means repeated Close calls have no further
            // effect.
            if(isDropDownOpen)
            {
                OnDropDownClick();
            }
        }

        public void OnDropDownClick()
        {
            // The open state is mirrored in the view: while open, the input button is held
            // pressed, the list is shown, the up arrow replaces the down arrow and the user id row
            // is hidden.
            isDropDownOpen = !isDropDownOpen;
            view.SetInputBtnForcePressed(isDropDownOpen);
            view.SetDropDownObjActive(isDropDownOpen);
            view.SetDropDownUpBtnActive(isDropDownOpen);
            view.SetDropDownDownBtnActive(!isDropDownOpen);

            view.SetUserIdRootActive(!isDropDownOpen);
        }

        private void OnStatusBtnClick(UserStatus status)
        {
            Close();
            VRMeetingDataManager.instance.UsersData.SetMyStatus(status);
            // The highlight changes immediately; the header label and icon change only when
            // OnUserStatusChanged runs.
            UpdateStatusTextColor(status);
            onStatusChangedCallback?.Invoke(status);
        }

        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if(theEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateAllTexts();
            }
        }

        private void OnUserStatusChanged(LocalUserStatusChangedEvent theEvent)
        {
            userStatus = theEvent.status;
            UpdateText();
            UpdateStatusIcon();

            UpdateStatusTextColor(userStatus);
            Close();
        }

        private void UpdateAllTexts()
        {
            UpdateText();
            foreach(UserStatusItemController controller in statusItemArray)
            {
                controller.UpdateText();
            }
        }

        private void UpdateText()
        {
            // A status without a key maps to an empty key. A null lookup result keeps the previous
            // label and logs an error.
            string stringKey = UserStatusLocalizationHelper.GetStatusString(userStatus);
            string strText = LanguageManager.Instance.GetTextValue(stringKey);
            if(strText == null)
            {
                Debug.LogError("SmartLocalization text not found! key:" + stringKey);
                return;
            }
            view.SetSelectedStatus(strText);
        }

        private void UpdateStatusIcon()
        {
            // Each of the five statuses enables its own icon and disables the others; BeRightBack
            // uses the away icon.
            view.SetStatusOnlineIconActive(userStatus == UserStatus.Online);
            view.SetStatusBusyIconActive(userStatus == UserStatus.Busy);
            view.SetStatusAwayIconActive(userStatus == UserStatus.BeRightBack);
            view.SetStatusDoNotDisturbIconActive(userStatus == UserStatus.DoNotDisturb);
            view.SetStatusOfflineIconActive(userStatus == UserStatus.Offline);
        }

        private void UpdateStatusTextColor(UserStatus status)
        {
            foreach(var controller in statusItemArray)
            {
                // Only items whose status equals the given one get the pressed color.
                controller.SetButtonPressed(controller.UserStatus == status);
            }
        }
    }
}
