/*
 * Shows a confirm/cancel dialog and runs the caller's callback when one of its buttons is clicked.
 * The title, body and button labels come from localization keys, with fallback text when no
 * translation is returned. InitCommonDialog fills the view and decides which buttons show. Click
 * events arrive over EventBus while the object is enabled and are passed to OnConfirmBtnCliciked
 * or OnCancelBtnCliciked, which clear each callback after it runs. SetAlwaysMoveInFrontOfPlayer
 * can make Update move the dialog in front of the player on every frame.
 */
using System;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.SavedData;
using VRMeeting.UI;
using VRMeeting.Events.UI;
using CommonComponent;
using TMPro;

namespace VRMeeting.NewLobby
{
    public class NewLobbyCommonDailogController : MenuController
    {
        private NewLobbyCommonDailogView newLobbyCommonDailogView;
        Action confirmBtnClickedEvent;
        Action cancelBtnClickedEvent;
        /// <summary>
        /// When true, Close also raises CloseCommonMessageMenuEvent, carrying this controller.
        /// </summary>
        public bool isNotifiedViewer = false;

        /// <summary>
        /// Only SetAlwaysMoveInFrontOfPlayer sets these two fields. By default the dialog does not
        /// follow the player.
        /// </summary>
        bool alwaysMoveInFrontOfPlayer = false;
        float distanceFromPlayer = 0f;

        /// <summary>
        /// The subscriptions are paired with OnDisable, so a hidden dialog no longer reacts to
        /// confirm or cancel events.
        /// </summary>
        public void OnEnable()
        {
            EventBus.TriggerEvent(new OverlayMenuFocusEvent(gameObject.name));
            EventBus.StartListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StartListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
        }

        public void OnDisable()
        {
            EventBus.TriggerEvent(new OverlayMenuLeaveFocusEvent(gameObject.name));
            EventBus.StopListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StopListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
        }

        private void Update()
        {
            if (alwaysMoveInFrontOfPlayer)
            {
                // The distance is negated only when the 2D menu is open and non-VR mode is active.
                // Every other combination passes the distance unchanged.
                if (!VRMeeting2DMenuManager.IsOpen || !CommonComponent.VRSystem.instance.IsNonVRMode)
                {
                    VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, distanceFromPlayer);
                }
                else
                {
                    VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, -distanceFromPlayer);
                }
            }
        }

        /// <summary>
        /// This needs the view that SetMenuView sets. A null callback hides its button but does not
        /// clear a callback stored by an earlier call; only a non-null callback replaces the stored
        /// one.
        /// </summary>
        public void InitCommonDialog(string titleTextKey = "", string titleDefaultText = "", string contentTextKey = "", string contentTextDefaultText = "",
        string confirmBtnTextKey = "", string confirmBtnDefaultText = "", string cancelBtnTextKey = "", string cancelBtnDefaultText = "",
        Action confirmBtnClickedEvent = null, Action cancelBtnClickedEvent = null)
        {
            SetTitleText(titleTextKey, titleDefaultText);
            SetContentText(contentTextKey, contentTextDefaultText);
            if (confirmBtnClickedEvent != null)
            {
                this.confirmBtnClickedEvent = confirmBtnClickedEvent;
                SetConfirmBtnText(confirmBtnTextKey, confirmBtnDefaultText);
                newLobbyCommonDailogView.SetConfirmBtnActive(true);
            }
            else
            {
                newLobbyCommonDailogView.SetConfirmBtnActive(false);
            }

            if (cancelBtnClickedEvent != null)
            {
                this.cancelBtnClickedEvent = cancelBtnClickedEvent;
                SetCancelBtnText(cancelBtnTextKey, cancelBtnDefaultText);
                newLobbyCommonDailogView.SetCancelBtnActive(true);
            }
            else
            {
                newLobbyCommonDailogView.SetCancelBtnActive(false);
            }
        }

        /// <summary>
        /// The cast gives null for any other view type, and the text and button setters then throw
        /// on their first call.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            this.newLobbyCommonDailogView = view as NewLobbyCommonDailogView;
        }

        protected override void CreateMenuModel()
        {
            // NothingToDo
        }

        private void SetTitleText(string titleKey, string titleText)
        {
            newLobbyCommonDailogView.SetTitleText(UpdateText(titleKey, titleText));
        }

        private void SetContentText(string contentKey, string contentText)
        {
            newLobbyCommonDailogView.SetContentText(UpdateText(contentKey, contentText));
        }

        private void SetConfirmBtnText(string confirmBtnKey, string confirmBtnText)
        {
            newLobbyCommonDailogView.SetConfirmBtnText(UpdateText(confirmBtnKey, confirmBtnText));
        }

        private void SetCancelBtnText(string cancelBtnKey, string cancelBtnText)
        {
            newLobbyCommonDailogView.SetCancelBtnText(UpdateText(cancelBtnKey, cancelBtnText));
        }

        public void OnReceiveCommonConfirmMenuClicked(CommonConfirmMenuClickedEvent nowEvent)
        {
            OnConfirmBtnCliciked();
        }

        public void OnReceiveCommonCancelMenuClicked(CommonCancelMenuClickedEvent nowEvent)
        {
            OnCancelBtnCliciked();
        }

        /// <summary>
        /// The callback is cleared after it runs, so repeated clicks or repeated bus events invoke
        /// it at most once per InitCommonDialog.
        /// </summary>
        public void OnConfirmBtnCliciked()
        {
            if (confirmBtnClickedEvent != null)
            {
                confirmBtnClickedEvent();
                confirmBtnClickedEvent = null;
            }
        }

        public void OnCancelBtnCliciked()
        {
            if (cancelBtnClickedEvent != null)
            {
                cancelBtnClickedEvent();
                cancelBtnClickedEvent = null;
            }
        }

        /// <summary>
        /// The base close runs first. The viewer notification follows only if isNotifiedViewer is
        /// set.
        /// </summary>
        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
            if (isNotifiedViewer)
            {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(this));
            }
        }

        /// <summary>
        /// If GetTextValue returns null or an empty string, defaultText is shown; otherwise the
        /// translation is used.
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            string newText = SmartLocalization.LanguageManager.Instance.GetTextValue(key);
            return string.IsNullOrEmpty(newText) ? defaultText : newText;
        }

        /// <summary>
        /// follow turns the per-frame repositioning in Update on or off. dist goes to the front
        /// menu manager and is negated in the 2D, non-VR case.
        /// </summary>
        public void SetAlwaysMoveInFrontOfPlayer(bool follow, float dist)
        {
            this.alwaysMoveInFrontOfPlayer = follow;
            this.distanceFromPlayer = dist;
        }
    }
}
