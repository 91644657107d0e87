/*
 * Shows the release notes for the current version in the shared web view rather than on this
 * canvas. A request to show raises ViewerModeCommonWebActiveEvent with an address built from
 * ReleaseNoteVersion. Closing that web view and pressing the confirm button both raise the same
 * confirmed event, so either one completes this step.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.AccountAndFile;
using VRMeeting.Events.EventParams;
using VRMeeting.Events.FileLoad;
using VRMeeting.Events.UI;
using VRMeeting.Events.UI.NonVRUI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ReleaseNoteStateCanvasController : ViewerModeCanvasController
    {
        private ReleaseNoteStateCanvasView releaseNoteStateCanvasView;

        protected override void SetMenuView(MenuView view)
        {
            releaseNoteStateCanvasView = view as ReleaseNoteStateCanvasView;
            uiId = (int)NoneVRUI.UIId.ViviveSyncReleaseNote;
        }

        protected override void CreateMenuModel()
        {
        }
        private string releaseNoteMessage = string.Empty;

        private void OnEnable()
        {
            releaseNoteStateCanvasView.OnLanguageChange();
            releaseNoteStateCanvasView.SetReleaseNote();
        }

        /// <summary>
        /// The base root is always set inactive, even when value is true, so this canvas itself is
        /// never shown.
        /// </summary>
        public override void SetUiRootActive(bool value)
        {
            Debug.Log("[ReleaseNoteStateCanvasController::SetUiRootActive] value:" + value);
            base.SetUiRootActive(false);
            if (value)
            {
                string version = VRMeetingVersionControlManager.instance.ReleaseNoteVersion;
                string releaseNoteURL = "https://releasenotes.example/release-notes/app-" + version + "/";
                EventBus.TriggerEvent<ViewerModeCommonWebActiveEvent>(new ViewerModeCommonWebActiveEvent(true, releaseNoteURL, OnWebCloseCallback));
            }
        }

        public void OnConfirmdClick()
        {
            Debug.Log("[ReleaseNoteStateCanvasController::OnConfirmdClick]");
            EventBus.TriggerEvent<OnReleaseNoteConfirmedButtonClickedEvent>(new OnReleaseNoteConfirmedButtonClickedEvent());
        }

        /// <summary>
        /// Passed as the web view's close callback; it raises the same event as OnConfirmdClick.
        /// </summary>
        public void OnWebCloseCallback()
        {
            Debug.Log("[ReleaseNoteStateCanvasController::OnWebCloseCallback]");
            EventBus.TriggerEvent<OnReleaseNoteConfirmedButtonClickedEvent>(new OnReleaseNoteConfirmedButtonClickedEvent());
        }
    }
}
